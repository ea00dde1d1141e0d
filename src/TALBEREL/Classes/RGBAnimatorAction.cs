using System;

namespace TALBEREL.Classes
{
    /// <summary>
    /// A named sequence of frames for an RGB light device; Repeats plays it until stopped.
    /// </summary>
    public class RGBAnimatorAction
    {
        public string GUID = Guid.NewGuid().ToString();
        public string Title = string.Empty;
        public bool Repeats;
        public RGBAnimatorActionFrame[] Frames = new RGBAnimatorActionFrame[0];
    }
}
