namespace TALBEREL.Classes
{
    /// <summary>
    /// Define an RGB color for BlinkM
    /// </summary>
    public class BlinkMColor
    {
        /// <summary>
        /// Red byte of color
        /// </summary>
        public byte Red = 0;
        /// <summary>
        /// Green byte of color
        /// </summary>
        public byte Green = 0;
        /// <summary>
        /// Blue byte of color
        /// </summary>
        public byte Blue = 0;
        /// <summary>
        /// Specify the RGB bytes to set the BlinkM to
        /// </summary>
        public BlinkMColor(byte red, byte green, byte blue)
        {
            // Channels are stored as given, each 0 to 255. For example, (255, 128, 0) prints as
            // R:255, G:128, B:0.
            this.Red = red;
            this.Green = green;
            this.Blue = blue;
        }
        public override string ToString()
        {
            return string.Format("BlinkM Current Color... R:{0}, G:{1}, B:{2}", Red, Green, Blue);
        }
    }
}
