/*
 * Holds X and Y servo lists that each start with one default descriptor, and background and
 * foreground images as raw byte arrays that start empty.
 */
using System;

namespace ARC.Config.Sub
{
    [Serializable]
    public class ServoPad
    {
        public ServoDescriptor[] ServoX = new[] { new ServoDescriptor() };
        public ServoDescriptor[] ServoY = new[] { new ServoDescriptor() };
        public byte[] BackgroundImage = new byte[0];
        public byte[] ForegroundImage = new byte[0];
    }
}
