using System;
using System.Collections.Generic;
using NanoJpeg;

namespace TALBEREL.CameraDetection
{
    /// <summary>
    /// Finds objects of one primary colour.
    /// </summary>
    public class ColorDetection
    {
        public enum ColorEnum
        {
            Red,
            Green,
            Blue
        }

        /// <summary>
        /// A pixel is of the colour when that channel is at least brightness and more than 1.5
        /// times each other channel. Objects narrower or shorter than minSize pixels are refused.
        /// </summary>
        public List<ObjectLocation> GetObjectLocationByColor(object viewPort, NJImage image, ColorEnum color, int minSize, byte brightness)
        {
            int channel = (int)color;
            return BlobFinder.Find(image, image.Pixels, (r, g, b) =>
            {
                int c = channel == 0 ? r : channel == 1 ? g : b;
                int other = channel == 0 ? Math.Max(g, b) : channel == 1 ? Math.Max(r, b) : Math.Max(r, g);
                return c >= brightness && c * 2 > other * 3;
            }, minSize, ObjectLocation.TrackingTypeEnum.Color, color.ToString());
        }
    }
}
