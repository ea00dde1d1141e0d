using System;

namespace TALBEREL.Classes
{
    /// <summary>
    /// A named sequence of frames for the 8x8 RGB display; Repeats plays it until stopped.
    /// </summary>
    public class RGB8x8AnimatorAction
    {
        public string GUID = Guid.NewGuid().ToString();
        public string Title = string.Empty;
        public bool Repeats;
        public RGB8x8AnimatorActionFrame[] Frames = new RGB8x8AnimatorActionFrame[0];
    }
}
