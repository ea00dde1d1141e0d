/*
 * Holds a pause flag, a board index, an ADC port, a CollisionDetectionValue of 30 and an
 * ADCReadIntervalMs of 500.
 */
using TALBEREL;
using System;

namespace ARC.Config.Sub
{
    [Serializable]
    public class SharpCollision
    {
        public bool Paused;
        public int TALBERELIndex;
        public ADC.ADCPortEnum ADCPort;

        public int CollisionDetectionValue = 30;
        public int ADCReadIntervalMs = 500;
    }
}
