namespace TALBEREL.Classes
{
    /// <summary>
    /// One servo's target in a Servo.SetServoPosition call.
    /// </summary>
    public class ServoPositionItem
    {
        public Servo.ServoPortEnum Port;
        public int Position;

        /// <summary>
        /// -1 leaves the servo's speed as it is.
        /// </summary>
        public int Speed = -1;

        public ServoPositionItem(Servo.ServoPortEnum port, int position)
        {
            Port = port;
            Position = position;
        }

        public ServoPositionItem(Servo.ServoPortEnum port, int position, int speed) : this(port, position)
        {
            Speed = speed;
        }

        /// <summary>
        /// The position is value mapped from inMin..inMax onto outMin..outMax, e.g. a speed of
        /// 0..255 onto the positions between a wheel servo's stop and full forward.
        /// </summary>
        public ServoPositionItem(Servo.ServoPortEnum port, int value, int inMin, int inMax, int outMin, int outMax)
            : this(port, (int)Functions.RemapScalar((float)value, inMin, inMax, outMin, outMax))
        {
        }
    }
}
