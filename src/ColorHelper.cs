using Xamarin.Forms;

namespace ARC
{
    public static class ColorHelper
    {
        /// <summary>
        /// Takes the ARGB int of System.Drawing.Color.ToArgb (alpha in the top byte).
        /// </summary>
        public static Color FromRgba(int argb)
        {
            return Color.FromRgba((argb >> 16) & 0xFF, (argb >> 8) & 0xFF, argb & 0xFF, (argb >> 24) & 0xFF);
        }
    }
}
