/*
 * Holds the settings for sensor data over UDP: the port, a packet skip count, and the names of the
 * script variables that receive each reading. It also holds display switches and the X and Y servo
 * lists used when UseAccelWithServos is on.
 */
using System;

namespace ARC.Config.Sub
{
    [Serializable]
    public class SensorStreamServer
    {
        /// <summary>
        /// Stored as an int, but a UDP port must lie in 0 to 65535.
        /// </summary>
        public int UDPPort = 1111;
        public int SkipPackets = 10;

        /// <summary>
        /// These strings and the ones below are variable names, including their leading $, not
        /// values. Renaming one changes where the reading is stored.
        /// </summary>
        public string AccelerometerX = "$AccelerometerX";
        public string AccelerometerY = "$AccelerometerY";
        public string AccelerometerZ = "$AccelerometerZ";

        public string GyroscopeX = "$GyroscopeX";
        public string GyroscopeY = "$GyroscopeY";
        public string GyroscopeZ = "$GyroscopeZ";

        public string TeslameterX = "$TeslameterX";
        public string TeslameterY = "$TeslameterY";
        public string TeslameterZ = "$TeslameterZ";

        public string MagneticHeading = "$MagneticHeading";
        public string TrueHeading = "$TrueHeading";

        public string Latitude = "$Latitude";
        public string Longitude = "$Longitude";
        public string Altitude = "$Altitude";

        public string ProximitySensor = "$ProximitySensor";

        /// <summary>
        /// Each touch point has three names: one for the point itself and one each for its X and Y.
        /// </summary>
        public string TouchPoint1 = "$TouchPoint1";
        public string TouchPoint1X = "$TouchPoint1X";
        public string TouchPoint1Y = "$TouchPoint1Y";

        public string TouchPoint2 = "$TouchPoint2";
        public string TouchPoint2X = "$TouchPoint2X";
        public string TouchPoint2Y = "$TouchPoint2Y";

        public bool DisplayCompassDirection = true;

        public bool DisplayAccelerometerData = true;
        public bool DisplayGyroscopeData = false;

        /// <summary>
        /// On by default. ServoX and ServoY each start with one default descriptor, on port NA at
        /// board 0.
        /// </summary>
        public bool UseAccelWithServos = true;
        public ServoDescriptor[] ServoX = { new ServoDescriptor() };
        public ServoDescriptor[] ServoY = { new ServoDescriptor() };
    }
}
