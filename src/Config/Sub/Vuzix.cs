/*
 * Holds pause, auto-turn and invert-turn flags, X and Y servo lists with one default descriptor
 * each, and a sensitivity of 1 on each axis. Its turn range starts at SERVO_MIN to SERVO_MAX.
 */
namespace ARC.Config.Sub
{
    public class Vuzix
    {
        public bool Paused = false;
        public bool VuzixAutoTurn;
        public bool VuzixInvertTurn;
        public ServoDescriptor[] ServoX = new ServoDescriptor[] { new ServoDescriptor() };
        public ServoDescriptor[] ServoY = new ServoDescriptor[] { new ServoDescriptor() };
        /// <summary>
        /// The sensitivities are doubles, so fractional values fit.
        /// </summary>
        public double VuzixSensitivityX = 1;
        public double VuzixSensitivityY = 1;
        public int VuzixTurnMax = TALBEREL.Servo.SERVO_MAX;
        public int VuzixTurnMin = TALBEREL.Servo.SERVO_MIN;
    }
}
