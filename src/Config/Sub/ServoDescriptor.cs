/*
 * Describes one servo: board index, port, inversion, range limits, a multiplier, a description and
 * three motion values that start at -1. ToString renders it as the board index, a dot and the
 * upper-case port name.
 */
using ARC.Config;
using TALBEREL;
using System;

namespace ARC.Config.Sub
{
    public class ServoDescriptor
    {
        /// <summary>
        /// Keeps every default: board 0, port NA, range SERVO_MIN to SERVO_MAX, multiplier 1 and
        /// description Master.
        /// </summary>
        public ServoDescriptor()
        {
        }

        /// <summary>
        /// Sets only the port and board. The range, multiplier and motion values keep their
        /// defaults.
        /// </summary>
        public ServoDescriptor(Servo.ServoPortEnum port, int boardIndex)
        {
            Port = port;
            BoardIndex = boardIndex;
        }

        public int BoardIndex;
        public bool Invert;
        public Servo.ServoPortEnum Port = Servo.ServoPortEnum.NA;
        /// <summary>
        /// Minimum and maximum start at the ends of the servo's range, SERVO_MIN and SERVO_MAX.
        /// </summary>
        public int Minimum = Servo.SERVO_MIN;
        public int Maximum = Servo.SERVO_MAX;
        public decimal Multiplier = 1;
        public string Description = "Master";
        public int Velocity = -1;
        public int Acceleration = -1;
        public int Speed = -1;

        /// <summary>
        /// For example, BoardIndex 0 with the default Port NA returns "0.NA". ToUpper makes the
        /// port part upper case whatever the enum member's spelling.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}.{1}", BoardIndex, Port.ToString().ToUpper());
        }
    }
}
