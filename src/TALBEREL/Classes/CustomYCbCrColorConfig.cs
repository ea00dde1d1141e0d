using System;
namespace TALBEREL.Classes
{
    /// <summary>
    /// Contains the settings for a color used for vision tracking by its YCbCr ranges. Y, Cb and
    /// Cr are each on a 0 to 1 scale; Cb and Cr are 0.5 for a grey pixel.
    /// </summary>
    [Serializable]
    public class CustomYCbCrColorConfig
    {
        /// <summary>
        /// Whether the color entry is enabled to capture.
        /// </summary>
        public bool Enabled = true;

        /// <summary>
        /// The name of the color to capture.
        /// </summary>
        public string ColorName = string.Empty;

        /// <summary>
        /// The minimum width and height, in pixels, an object of this color must have to be detected.
        /// </summary>
        public int MinObjectSize = 25;

        public float YMin = 0f;
        public float YMax = 1f;
        public float CbMin = 0f;
        public float CbMax = 1f;
        public float CrMin = 0f;
        public float CrMax = 1f;

        /// <summary>
        /// Keeps every field default: enabled, minimum size 25 and every range spanning 0 to 1.
        /// </summary>
        public CustomYCbCrColorConfig() { }

        public CustomYCbCrColorConfig(string colorName, bool enabled, int minObjectSize, float yMin, float yMax, float cbMin, float cbMax, float crMin, float crMax)
        {
            ColorName = colorName;
            Enabled = enabled;
            MinObjectSize = minObjectSize;
            YMin = yMin;
            YMax = yMax;
            CbMin = cbMin;
            CbMax = cbMax;
            CrMin = crMin;
            CrMax = crMax;
        }
    }
}
