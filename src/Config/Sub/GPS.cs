/*
 * GPS logging settings. The default log path is built once when each instance is created, by
 * joining My Documents, GPS Logs and RobotGPSLog.txt.
 */
using System;

namespace ARC.Config.Sub
{
    public class GPS
    {
        public bool GPSSaveLog = false;
        public string GPSPortName = String.Empty;
        public string GPSLogFile =
            System.IO.Path.Combine(
                System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "GPS Logs"),
                "RobotGPSLog.txt");
    }
}
