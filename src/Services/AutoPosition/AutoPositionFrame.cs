/*
 * Represents a pose: a title, a GUID that defaults to a freshly generated GUID string, and one
 * integer position per servo, indexed like AutoPositionConfig.ServoDescriptors. The helpers change
 * positions in place. Add, subtract, multiply and divide compute in decimal, truncate to int and
 * clamp into SERVO_MIN..SERVO_MAX, while set and invert write without clamping.
 */
using System;

namespace ARC.Services.AutoPosition
{
    [Serializable]
    public class AutoPositionFrame
    {
        public string Title = string.Empty;
        public int[] Positions = new int[] { };
        public string GUID = System.Guid.NewGuid().ToString();

        public AutoPositionFrame()
        {

        }

        /// <summary>
        /// The params array is cloned, so later changes by the caller do not reach the frame.
        /// </summary>
        public AutoPositionFrame(string title, params int[] positions)
        {
            Title = title;
            Positions = (int[])positions.Clone();
        }

        public override string ToString()
        {
            return Title;
        }

        /// <summary>
        /// Example: 90 plus 10.7 gives 100.7, which is truncated to 100 and then clamped to the
        /// servo range. An index outside Positions throws IndexOutOfRangeException.
        /// </summary>
        public void ModifyPositionAdd(int position, decimal modifier)
        {
            decimal val = (decimal)Positions[position] + modifier;
            Positions[position] = Math.Max(TALBEREL.Servo.SERVO_MIN, Math.Min(TALBEREL.Servo.SERVO_MAX, (int)val));
        }

        public void ModifyAllPositionsAdd(decimal modifier)
        {
            for (int i = 0; i < Positions.Length; i++)
            {
                ModifyPositionAdd(i, modifier);
            }
        }

        public void ModifyPositionSubtract(int position, decimal modifier)
        {
            decimal val = (decimal)Positions[position] - modifier;
            Positions[position] = Math.Max(TALBEREL.Servo.SERVO_MIN, Math.Min(TALBEREL.Servo.SERVO_MAX, (int)val));
        }

        public void ModifyAllPositionsSubtract(decimal modifier)
        {
            for (int i = 0; i < Positions.Length; i++)
            {
                ModifyPositionSubtract(i, modifier);
            }
        }

        public void ModifyPositionMultiply(int position, decimal modifier)
        {
            decimal val = (decimal)Positions[position] * modifier;
            Positions[position] = Math.Max(TALBEREL.Servo.SERVO_MIN, Math.Min(TALBEREL.Servo.SERVO_MAX, (int)val));
        }

        public void ModifyAllPositionsMultiply(decimal modifier)
        {
            for (int i = 0; i < Positions.Length; i++)
            {
                ModifyPositionMultiply(i, modifier);
            }
        }

        public void ModifyPositionSet(int position, int value)
        {
            Positions[position] = value;
        }

        public void ModifyPositionInvert(int position)
        {
            // Mirrors the value against SERVO_MAX only; the result is not clamped.
            Positions[position] = TALBEREL.Servo.SERVO_MAX - Positions[position];
        }

        /// <summary>
        /// A modifier of 0 throws DivideByZeroException from decimal division.
        /// </summary>
        public void ModifyPositionDivide(int position, decimal modifier)
        {
            decimal val = ((decimal)Positions[position]) / modifier;
            Positions[position] = Math.Max(TALBEREL.Servo.SERVO_MIN, Math.Min(TALBEREL.Servo.SERVO_MAX, (int)val));
        }

        public void ModifyAllPositionsSet(int value)
        {
            for (int i = 0; i < Positions.Length; i++)
            {
                Positions[i] = value;
            }
        }

        public void ModifyAllPositionsInvert()
        {
            for (int i = 0; i < Positions.Length; i++)
            {
                Positions[i] = TALBEREL.Servo.SERVO_MAX - Positions[i];
            }
        }

        public void ModifyAllPositionsDivide(decimal modifier)
        {
            for (int i = 0; i < Positions.Length; i++)
            {
                ModifyPositionDivide(i, modifier);
            }
        }

        /// <summary>
        /// AutoPositionConfig.RemoveServoAt calls this, and AddServo calls AddPosition, to keep
        /// positions aligned with the servo descriptors. Both methods replace the array rather than
        /// editing it.
        /// </summary>
        public void RemovePositionAt(int index)
        {
            System.Collections.Generic.List<int> l = new System.Collections.Generic.List<int>(Positions);
            l.RemoveAt(index);
            Positions = l.ToArray();
        }

        public void AddPosition(int position)
        {
            System.Collections.Generic.List<int> l = new System.Collections.Generic.List<int>(Positions);
            l.Add(position);
            Positions = l.ToArray();
        }


    }
}
