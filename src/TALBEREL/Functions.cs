using System;
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;

namespace TALBEREL
{
    /// <summary>
    /// Small math and text helpers.
    /// </summary>
    public static class Functions
    {
        /// <summary>
        /// Maps value linearly from fromMin..fromMax onto toMin..toMax, without clamping.
        /// </summary>
        public static float RemapScalar(float value, float fromMin, float fromMax, float toMin, float toMax)
        {
            return (value - fromMin) * (toMax - toMin) / (fromMax - fromMin) + toMin;
        }

        public static double RemapScalar(double value, double fromMin, double fromMax, double toMin, double toMax)
        {
            return (value - fromMin) * (toMax - toMin) / (fromMax - fromMin) + toMin;
        }

        /// <summary>
        /// How many times the span min..max fits into range, e.g. a screen size over a design size.
        /// </summary>
        public static float GetScalarFromRange(int range, int max, int min)
        {
            return (float)range / (max - min);
        }

        /// <summary>
        /// True when a and b differ by more than sensitivity.
        /// </summary>
        public static bool Diff(decimal sensitivity, decimal a, decimal b)
        {
            return Math.Abs(a - b) > sensitivity;
        }

        public static bool EndsWithNumber(string s)
        {
            return s.Length > 0 && char.IsDigit(s[s.Length - 1]);
        }

        /// <summary>
        /// The digits at the end of s as a number, e.g. 12 for "Frame 12".
        /// </summary>
        public static int GetNumberAtEndOfString(string s)
        {
            return Convert.ToInt32(Regex.Match(s, @"\d+$").Value);
        }

        /// <summary>
        /// True for any number text, with or without decimals, sign or exponent.
        /// </summary>
        public static bool IsNumeric(string s)
        {
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out _);
        }

        /// <summary>
        /// Removes the HTML tags and decodes the entities.
        /// </summary>
        public static string StripHTML(string s)
        {
            return WebUtility.HtmlDecode(Regex.Replace(s, "<[^>]*>", string.Empty));
        }

        /// <summary>
        /// bitPosition 0 is the lowest bit.
        /// </summary>
        public static bool IsBitSet(int value, int bitPosition)
        {
            return ((value >> bitPosition) & 1) == 1;
        }

        public static byte ToByteFromBinary(bool b7, bool b6, bool b5, bool b4, bool b3, bool b2, bool b1, bool b0)
        {
            bool[] bits = { b0, b1, b2, b3, b4, b5, b6, b7 };
            int value = 0;
            for (int i = 0; i < 8; i++)
                if (bits[i])
                    value |= 1 << i;
            return (byte)value;
        }
    }
}
