/*
 * Holds a servo port with a forward position (SERVO_MAX) and a reverse position (SERVO_MIN). It
 * also has a stop position at SERVO_CENTER and a UseStopValue flag that starts off.
 */
using ARC.Config.Sub.Reusable;
using TALBEREL;

namespace ARC.Config.Sub
{
    public class ModifiedServo
    {
        public ServoDescriptor ServoPort = new ServoDescriptor();

        public int ForwardValue = TALBEREL.Servo.SERVO_MAX;
        public int ReverseValue = TALBEREL.Servo.SERVO_MIN;

        public bool UseStopValue = false;

        public int StopValue = TALBEREL.Servo.SERVO_CENTER;
    }
}
