/*
 * Holds a compass offset in degrees, a pause flag, a board index and a ReadIntervalMs of 500.
 */
using TALBEREL;
using System;

namespace ARC.Config.Sub
{
    [Serializable]
    public class SureDualAxisCompass
    {
        public int CompassOffsetDegrees;
        public bool Paused;
        public int TALBERELIndex;
        public int ReadIntervalMs = 500;
    }
}
