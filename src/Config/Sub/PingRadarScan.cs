/*
 * Settings for a ping sensor that a servo sweeps: trigger and echo ports, a read interval, a
 * minimum collision distance, turning and reversing options, and the servo's port, direction and
 * limits. The port strings only take writes and parse non-empty text into PingTriggerPortv2 and
 * PingEchoPortv2. Reading them returns empty.
 */
using System;

namespace ARC.Config.Sub
{
    public class PingRadarScan
    {
        public string PingTriggerPort
        {
            get
            { return string.Empty; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                { Enum.TryParse(value, out PingTriggerPortv2.DigitalPort); }
            }
        }
        public string PingEchoPort
        {
            get
            { return string.Empty; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                { Enum.TryParse(value, out PingEchoPortv2.DigitalPort); }
            }
        }

        public bool Paused = true;
        public ARC.Config.Sub.Reusable.DigitalPortDefinition PingTriggerPortv2 = new Reusable.DigitalPortDefinition();
        public ARC.Config.Sub.Reusable.DigitalPortDefinition PingEchoPortv2 = new Reusable.DigitalPortDefinition();
        public int PingReadIntervalMS = 250;

        /// <summary>
        /// The minimum collision distance defaults to 20.
        /// </summary>
        public int RadarMinCollisionDistance = 20;

        /// <summary>
        /// The turn delay is 250 with an increment of 1. Turning, reversing and forward-only
        /// scanning start off, and the reverse delay is also 250.
        /// </summary>
        public int RadarTurnDelay = 250;
        public int RadarIncrement = 1;
        public bool RadarOnlyScanForward = false;
        public bool RadarEnableTurning = false;
        public bool RadarReverseBeforeTurn = false;
        public int RadarReverseDelay = 250;

        public bool ServoInvertDirection;
        public ServoDescriptor ServoPort = new ServoDescriptor();
        /// <summary>
        /// The servo limits start at the full SERVO_MIN to SERVO_MAX range.
        /// </summary>
        public int ServoMax = TALBEREL.Servo.SERVO_MAX;
        public int ServoMin = TALBEREL.Servo.SERVO_MIN;
    }
}
