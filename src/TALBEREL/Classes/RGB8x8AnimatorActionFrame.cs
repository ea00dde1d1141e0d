namespace TALBEREL.Classes
{
    /// <summary>
    /// The on/off colours of the display's LEDs (index 0 to 63), then a pause before the next frame.
    /// </summary>
    public class RGB8x8AnimatorActionFrame
    {
        public RGB8x8.RGBDef[] Data = new RGB8x8.RGBDef[0];
        public int PauseTimeMS = 100;
    }
}
