using System;
using System.Collections.Generic;
using NanoJpeg;
using TALBEREL.Classes;

namespace TALBEREL.CameraDetection
{
    /// <summary>
    /// Finds objects whose pixels fall within the hue, saturation and luminance ranges of a
    /// CustomColorConfig.
    /// </summary>
    public class CustomColorDetection
    {
        /// <summary>
        /// A hue range whose minimum is above its maximum wraps through 0 (340 to 20 is red).
        /// </summary>
        public List<ObjectLocation> GetObjectLocationByColor(object viewPort, NJImage image, CustomColorConfig config)
        {
            var pixels = config.UseHistogramEqualization ? Equalize(image.Pixels) : image.Pixels;
            return BlobFinder.Find(image, pixels, (r, g, b) =>
            {
                int max = Math.Max(r, Math.Max(g, b)), min = Math.Min(r, Math.Min(g, b)), d = max - min;
                float l = (max + min) / 510f;
                float s = d == 0 ? 0 : d / 255f / (1 - Math.Abs(2 * l - 1));
                float hue = 0;
                if (d != 0)
                {
                    if (max == r) hue = 60 * (((g - b) / (float)d + 6) % 6);
                    else if (max == g) hue = 60 * ((b - r) / (float)d + 2);
                    else hue = 60 * ((r - g) / (float)d + 4);
                }
                bool hueOk = config.HueMin <= config.HueMax
                    ? hue >= config.HueMin && hue <= config.HueMax
                    : hue >= config.HueMin || hue <= config.HueMax;
                return hueOk && s >= config.SaturationMin && s <= config.SaturationMax
                    && l >= config.LuminanceMin && l <= config.LuminanceMax;
            }, config.MinObjectSize, ObjectLocation.TrackingTypeEnum.MultiColor, config.ColorName);
        }

        /// <summary>
        /// Spreads each of the R, G and B channels over 0 to 255 by its cumulative histogram.
        /// </summary>
        static byte[] Equalize(byte[] pixels)
        {
            var result = new byte[pixels.Length];
            for (int c = 0; c < 3; c++)
            {
                var cdf = new int[256];
                for (int i = c; i < pixels.Length; i += 3) cdf[pixels[i]]++;
                for (int v = 1; v < 256; v++) cdf[v] += cdf[v - 1];
                int total = pixels.Length / 3;
                for (int i = c; i < pixels.Length; i += 3) result[i] = (byte)(cdf[pixels[i]] * 255L / total);
            }
            return result;
        }
    }
}
