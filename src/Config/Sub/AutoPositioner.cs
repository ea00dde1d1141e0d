/*
 * Holds the serializable settings for an auto-position form. The config, the control points and
 * the snapshot start as empty instances, not null, and the real-time update options have their own
 * defaults.
 */
using System;
using System.Drawing;
using ARC.Services.AutoPosition;

namespace ARC.Config.Sub
{
    [Serializable]
    public class AutoPositioner
    {
        public AutoPositionConfig AutoPositionConfig = new AutoPositionConfig();
        public Point[] AutoPositionControlPoints = new Point[0];
        public byte[] Snapshot = new byte[0];

        public bool RealTimeUpdateChecked = true;
        public int RealTimeFrameSpeed = 25;
        public int RealTimeFrameSteps = 3;
    }
}
