namespace TALBEREL.Classes
{
    /// <summary>
    /// The bytes written to the RGB device for one frame, then a pause before the next frame.
    /// </summary>
    public class RGBAnimatorActionFrame
    {
        public byte[] Data = new byte[0];
        public int PauseTimeMS = 100;
    }
}
