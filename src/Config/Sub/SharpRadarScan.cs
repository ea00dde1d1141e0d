/*
 * Holds the scan settings: switches for forward-only scanning, turning, reversing before a turn
 * and inverting the servo. It also holds an ADC port, a minimum collision distance of 20, turn and
 * reverse delays of 250, an increment of 1, and a servo with its own range.
 */
using TALBEREL;
using System;

namespace ARC.Config.Sub
{
    [Serializable]
    public class SharpRadarScan
    {
        public bool Paused;
        public bool RadarOnlyScanForward;
        public bool RadarEnableTurning;
        public bool RadarReverseBeforeTurn;
        public bool ServoInvertDirection;
        public ADC.ADCPortEnum ADCPort;

        public int RadarMinCollisionDistance = 20;
        public int RadarTurnDelay = 250;
        public int RadarReverseDelay = 250;
        public int RadarIncrement = 1;
        /// <summary>
        /// ServoMin and ServoMax start at the full SERVO_MIN to SERVO_MAX range and are kept apart
        /// from the Minimum and Maximum inside ServoPort.
        /// </summary>
        public int ServoMax = Servo.SERVO_MAX;
        public int ServoMin = Servo.SERVO_MIN;
        public ServoDescriptor ServoPort = new ServoDescriptor();
        public int ADCReadIntervalMs = 500;
    }
}
