/*
 * Data holder for a rectangle and connection points, which start as an empty array.
 */
using Xamarin.Forms;

namespace ARC.Forms.RoboScratch.UC
{
    public class UCDrawableFeatures
    {
        public Rectangle RunningRect = new Rectangle();
        public Point[] ConnectionLines = new Point[0];
    }
}
