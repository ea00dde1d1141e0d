using System;
namespace TALBEREL.Classes
{
    /// <summary>
    /// Contains the settings for a color used for vision tracking.
    /// </summary>
    [Serializable]
    public class CustomColorConfig
    {
        /// <summary>
        /// Whether the color entry is enabled to capture. This can be used to stop tracking a specific color a little easier than directly manipulating this Tracking Channels during a project script. This may simplify your script logic.
        /// </summary>
        public bool Enabled = true;

        /// <summary>
        /// The name of the color to capture.
        /// </summary>
        public string ColorName = string.Empty;

        /// <summary>
        /// Use a histogram equalization filter while tracking for this exact color. Please see the color detection filters (Histogram Equalization) for more information on this filter.
        /// </summary>
        public bool UseHistogramEqualization = false;

        /// <summary>
        /// The minimum size an object of this color must have to be detected and returned as a tracking result.
        /// </summary>
        public int MinObjectSize = 25;

        /// <summary>
        /// The minimum hue value of the color to track. Please see the color detection filters (Hue) for more information on Hue.
        /// </summary>
        public int HueMin = 0;

        /// <summary>
        /// The maximum hue value of the color to track. Please see the color detection filters (Hue) for more information on Hue.
        /// </summary>
        public int HueMax = 359;

        /// <summary>
        /// The minimum saturation of the color to track. Please see the color detection filters (Saturation) for more information on Saturation.
        /// </summary>
        public float SaturationMin = 0f;

        /// <summary>
        /// The maximum saturation of the color to track. Please see the color detection filters (Saturation) for more information on Saturation.
        /// </summary>
        public float SaturationMax = 1f;

        /// <summary>
        /// The minimum luminance of the color to track. Please see the color detection filters (Luminance) for more information on Luminance.
        /// </summary>
        public float LuminanceMin = 0f;

        /// <summary>
        /// The maximum luminance of the color to track. Please see the color detection filters (Luminance) for more information on Luminance.
        /// </summary>
        public float LuminanceMax = 1f;

        /// <summary>
        /// Keeps every field default: enabled, hue 0 to 359, saturation and luminance 0 to 1, and
        /// minimum size 25. These hue, saturation and luminance ranges span their whole scales.
        /// </summary>
        public CustomColorConfig() { }

        /// <summary>
        /// Creates an instance of a CustomColorConfig
        /// </summary>
        /// <param name="colorName">The name of the color to capture.</param>
        /// <param name="useHistogramEqualization">Use a histogram equalization filter while tracking for this exact color. Please see the color detection filters (Histogram Equalization) for more information on this filter.</param>
        /// <param name="minObjectSize">The minimum size an object of this color must have to be detected and returned as a tracking result.</param>
        /// <param name="hueMin">The minimum hue value of the color to track. Please see the color detection filters (Hue) for more information on Hue.</param>
        /// <param name="hueMax">The maximum hue value of the color to track. Please see the color detection filters (Hue) for more information on Hue.</param>
        /// <param name="saturationMin">The minimum saturation of the color to track. Please see the color detection filters (Saturation) for more information on Saturation.</param>
        /// <param name="saturationMax">The maximum saturation of the color to track. Please see the color detection filters (Saturation) for more information on Saturation.</param>
        /// <param name="luminanceMin">The minimum luminance of the color to track. Please see the color detection filters (Luminance) for more information on Luminance.</param>
        /// <param name="luminanceMax">The maximum luminance of the color to track. Please see the color detection filters (Luminance) for more information on Luminance.</param>
        public CustomColorConfig(string colorName, bool useHistogramEqualization, int minObjectSize, int hueMin, int hueMax, float saturationMin, float saturationMax, float luminanceMin, float luminanceMax)
        {
            // Enabled is not a parameter, so an instance built here always starts enabled. Every
            // value is stored as given. Nothing checks that each minimum is at or below its
            // maximum, that hue stays within 0 to 359, or that saturation and luminance stay
            // within 0 to 1. A null colorName replaces the empty default.
            ColorName = colorName;
            UseHistogramEqualization = useHistogramEqualization;
            MinObjectSize = minObjectSize;
            HueMin = hueMin;
            HueMax = hueMax;
            SaturationMin = saturationMin;
            SaturationMax = saturationMax;
            LuminanceMin = luminanceMin;
            LuminanceMax = luminanceMax;
        }
    }
}
