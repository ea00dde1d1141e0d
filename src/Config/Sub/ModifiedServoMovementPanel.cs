/*
 * Servo ports and positions for movement with one servo on each side. Each port is kept in a
 * ServoDescriptor. The string properties only take writes, parsing non-empty text into the
 * descriptor's Port, and they read back as empty.
 */
using TALBEREL;
using System;

namespace ARC.Config.Sub
{
    public class ModifiedServoMovementPanel
    {
        public ServoDescriptor ModifiedServoLeftPort2 = new ServoDescriptor();
        public string ModifiedServoLeftPort
        {
            get
            { return string.Empty; }
            set
            {
                // Null or empty text keeps the current port, and text that does not parse sets
                // Port to its enum default.
                if (!string.IsNullOrEmpty(value))
                { Enum.TryParse(value, out ModifiedServoLeftPort2.Port); }
            }
        }
        public int ModifiedServoLeftForward = Servo.SERVO_MAX;
        public int ModifiedServoLeftReverse = Servo.SERVO_MIN;

        public ServoDescriptor ModifiedServoRightPort2 = new ServoDescriptor();
        public string ModifiedServoRightPort
        {
            get
            { return string.Empty; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                { Enum.TryParse(value, out ModifiedServoRightPort2.Port); }
            }
        }
        /// <summary>
        /// The right side's defaults are the opposite of the left: forward is SERVO_MIN and reverse
        /// is SERVO_MAX.
        /// </summary>
        public int ModifiedServoRightForward = Servo.SERVO_MIN;
        public int ModifiedServoRightReverse = Servo.SERVO_MAX;



        /// <summary>
        /// Starts off, and both stop positions start at SERVO_CENTER.
        /// </summary>
        public bool ModifiedServoUseStop = false; 

        public int ModifiedServoLeftStop = Servo.SERVO_CENTER;
        public int ModifiedServoRightStop = Servo.SERVO_CENTER;
    }
}
