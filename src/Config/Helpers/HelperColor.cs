using System;
using System.Drawing;

namespace ARC.Config.Helpers
{
    /// <summary>
    /// Stores the colour as plain numbers so it can be serialized, like HelperPen.
    /// </summary>
    [Serializable]
    public class HelperColor
    {
        public int R;
        public int G;
        public int B;
        public int A;

        public HelperColor()
        {
        }

        public HelperColor(Color color)
        {
            A = color.A;
            R = color.R;
            G = color.G;
            B = color.B;
        }
    }
}
