using System;

namespace TALBEREL.Classes
{
    /// <summary>
    /// Holds one magnetometer X/Y reading and turns it into a heading. An instance built from only
    /// the connected flag keeps X and Y at 0.
    /// </summary>
    public class CompassDirection
    {
        /// <summary>
        /// X axis value. The Magnetometer X axis value.
        /// </summary>
        public int X;

        /// <summary>
        /// Y axis value. The Magnetometer Y axis value.
        /// </summary>
        public int Y;

        /// <summary>
        /// Whether the HMC5883 compass is connected, or not.
        /// </summary>
        public bool Connected;

        /// <summary>
        /// Offset value added to the calculated compass heading (used to calibrate the HMC5883 compass to a ‘true’ North aligned heading).
        /// </summary>
        public int Offset = 0;

        /// <summary>
        /// Initializes an instance of a compass direction to determine the heading.
        /// </summary>
        public CompassDirection(bool connected)
        {
            this.Connected = connected;
        }

        /// <summary>
        /// Initializes an instance of a compass direction to determine the heading.
        /// </summary>
        /// <param name="x">The magnetometer X value returned from the HMC5883 compass.</param>
        /// <param name="y">The magnetometer Y value returned from the HMC5883 compass.</param>
        public CompassDirection(int x, int y)
        {
            this.X = x;
            this.Y = y;
            this.Connected = true;
        }


        /// <summary>
        /// Returns a calculated compass heading based upon the sensors x and y (magnetometer) values.
        /// </summary>
        public double Degrees
        {
            get
            {
                // Atan2 spans -180 to 180 degrees, so adding 179 gives -1 to 359. X=1, Y=0 gives
                // 179, X=0, Y=1 gives 269, and X=0, Y=0 also gives 179.
                double degrees = ((Math.Atan2(this.Y, this.X) * 180d / Math.PI) + 179);
                // C# % keeps the left side's sign, so 360 is added back: 179 with Offset -200 gives
                // 339. Offset 200 gives 379 % 360 = 19.
                degrees = (((degrees + this.Offset) % 360) + 360) % 360;
                return degrees;
            }
        }
        public override string ToString()
        {
            return string.Format("X: {0}, Y: {1:}, Degrees: {2}", this.X, this.Y, this.Degrees);
        }
    }
}
