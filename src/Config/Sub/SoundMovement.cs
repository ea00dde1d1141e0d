/*
 * Holds left and right sound thresholds of 20 each, a poll time of 100, a scalar of 1.5, a servo
 * port with its range, a port list that starts empty, and right and left script definitions. Four
 * string properties always read as empty and copy non-empty text into ScriptRight or ScriptLeft,
 * as EZScript or BlocklyXML.
 */
using ARC.Config.Sub.Reusable;
using TALBEREL;
using System;

namespace ARC.Config.Sub
{
    [Serializable]
    public class SoundMovement
    {
        public bool Paused;
        public int TALBERELIndex;
        public bool ServoInvertDirection;

        /// <summary>
        /// An empty value leaves ScriptRight unchanged. MovementScriptRightXML writes a different
        /// member, so the two can be set in either order.
        /// </summary>
        public string MovementScriptRight
        {
            get { return string.Empty; }
            set { if (value != string.Empty) ScriptRight.EZScript = value; }
        }

        public string MovementScriptRightXML
        {
            get { return string.Empty; }
            set { if (value != string.Empty) ScriptRight.BlocklyXML = value; }
        }

        /// <summary>
        /// The Left pair works the same way but targets ScriptLeft.
        /// </summary>
        public string MovementScriptLeft
        {
            get { return string.Empty; }
            set { if (value != string.Empty) ScriptLeft.EZScript = value; }
        }

        public string MovementScriptLeftXML
        {
            get { return string.Empty; }
            set { if (value != string.Empty) ScriptLeft.BlocklyXML = value; }
        }

        public int ServoMax = Servo.SERVO_MAX;
        public int ServoMin = Servo.SERVO_MIN;
        /// <summary>
        /// ServoPort starts as NA while ServoPortList starts empty; the two are kept separately.
        /// </summary>
        public Servo.ServoPortEnum ServoPort = Servo.ServoPortEnum.NA;
        public int SoundLeftMinDB = 20;
        public int SoundRightMinDB = 20;
        public int SoundServoPollTime = 100;
        /// <summary>
        /// The field is a float, so the literal needs its f suffix; a plain 1.5 is a double and
        /// would not assign here without a cast.
        /// </summary>
        public float SoundServoScalar = 1.5f;

        public ScriptDefinition ScriptRight = new ScriptDefinition();
        public ScriptDefinition ScriptLeft = new ScriptDefinition();
        public Servo.ServoPortEnum[] ServoPortList = new Servo.ServoPortEnum[0];
    }
}
