/*
 * Holds a pen's color channels and width in plain public fields of a Serializable class, so a
 * System.Drawing Pen can be captured from its fields and rebuilt later by GetAsPen.
 */
using System;
using System.Drawing;

namespace ARC.Config.Helpers
{
    [Serializable]
    public class HelperPen
    {
        public int R;
        public int G;
        public int B;
        public int A;
        public float Width = 1F;

        public HelperPen()
        {
        }
        public HelperPen(Int32 a, Int32 r, Int32 g, Int32 b)
        {
            this.A = a;
            this.R = r;
            this.G = g;
            this.B = b;
        }

        public HelperPen(Pen pen)
        {
            A = pen.Color.A;
            R = pen.Color.R;
            G = pen.Color.G;
            B = pen.Color.B;
            Width = pen.Width;
        }

        public Pen GetAsPen()
        {
            // Color.FromArgb throws if any channel lies outside 0 to 255.
            return new Pen(System.Drawing.Color.FromArgb(A, R, G, B), Width);
        }
    }
}
