/*
 * Converts each pixel to Y, Cb and Cr on a 0 to 1 scale with BT.601 weights, and hands BlobFinder
 * a predicate that accepts a pixel only when all three fall within the config's inclusive ranges.
 */
using System;
using System.Collections.Generic;
using NanoJpeg;
using TALBEREL.Classes;

namespace TALBEREL.CameraDetection
{
    /// <summary>
    /// Finds objects whose pixels fall within the Y, Cb and Cr ranges of a CustomYCbCrColorConfig.
    /// </summary>
    public class CustomYCbCrColorDetection
    {
        public List<ObjectLocation> GetObjectLocationByColor(object viewPort, NJImage image, CustomYCbCrColorConfig config)
        {
            return BlobFinder.Find(image, image.Pixels, (r, g, b) =>
            {
                float y = (0.299f * r + 0.587f * g + 0.114f * b) / 255f;
                // Adding 0.5 centres the chroma, so a grey pixel (r = g = b) gives Cb = Cr = 0.5.
                float cb = 0.5f + (-0.168736f * r - 0.331264f * g + 0.5f * b) / 255f;
                float cr = 0.5f + (0.5f * r - 0.418688f * g - 0.081312f * b) / 255f;
                return y >= config.YMin && y <= config.YMax && cb >= config.CbMin && cb <= config.CbMax
                    && cr >= config.CrMin && cr <= config.CrMax;
            }, config.MinObjectSize, ObjectLocation.TrackingTypeEnum.CbCr, config.ColorName);
        }
    }
}
