/*
 * Accelerometer settings: flags for variables and a script, the X, Y and Z variable names, a servo
 * with min and max limits for each of two axes, the script, and a 200 ms interval.
 */
using ARC.Config.Sub.Reusable;
using TALBEREL;
namespace ARC.Config.Sub
{
    public class MMA7455
    {
        public int TALBERELIndex;
        public bool UseVariables;

        public bool UseScript;

        public string VariableX = "$MMAX";
        public string VariableY = "$MMAY";
        public string VariableZ = "$MMAZ";

        /// <summary>
        /// NA means no servo is set for this axis, and the limits start at the full servo range.
        /// </summary>
        public Servo.ServoPortEnum WiiPadServoX = Servo.ServoPortEnum.NA;
        public int WiiPadMinX = Servo.SERVO_MIN;
        public int WiiPadMaxX = Servo.SERVO_MAX;

        public Servo.ServoPortEnum WiiPadServoY = Servo.ServoPortEnum.NA;
        public int WiiPadMinY = Servo.SERVO_MIN;
        public int WiiPadMaxY = Servo.SERVO_MAX;

        public ScriptDefinition Script = new ScriptDefinition();
        public int IntervalMS = 200;
    }
}
