/*
 * Holds the settings for one RGB8x8Animator: an RGB8x8AnimatorConfig, the names of two script
 * variables, a start and an end ScriptDefinition, an I2C address kept as text, and a board index.
 * Reading any of the four string properties gives an empty string. Setting one with non-empty text
 * copies that text into the start or end definition, as EZScript or as BlocklyXML.
 */
using TALBEREL.Classes;
using System;
using static TALBEREL.Servo;

namespace ARC.Config.Sub
{
    [Serializable]
    public class RGB8x8Animator
    {
        /// <summary>
        /// An empty value is ignored, so it cannot wipe a stored script. Null is not equal to
        /// string.Empty, so a null value is passed on into EZScript.
        /// </summary>
        public string ScriptStart
        {
            get { return string.Empty; }
            set { if (value != string.Empty) ScriptStartDef.EZScript = value; }
        }

        public string ScriptStartXML
        {
            get { return string.Empty; }
            set { if (value != string.Empty) ScriptStartDef.BlocklyXML = value; }
        }

        public string ScriptEnd
        {
            get { return string.Empty; }
            set { if (value != string.Empty) ScriptEndDef.EZScript = value; }
        }

        public string ScriptEndXML
        {
            get { return string.Empty; }
            set { if (value != string.Empty) ScriptEndDef.BlocklyXML = value; }
        }
        public RGB8x8AnimatorConfig RGB8x8AnimatorConfig = new RGB8x8AnimatorConfig();
        public string VariableAction = "$RGB8x8AnimatorAction";
        public string VariableIsRunning = "$RGB8x8AnimatorStatus";
        /// <summary>
        /// Each property above writes into the object this field holds at the moment it is set. If
        /// the field is replaced later, that text stays with the old object.
        /// </summary>
        public ARC.Config.Sub.Reusable.ScriptDefinition ScriptStartDef = new ARC.Config.Sub.Reusable.ScriptDefinition();
        public ARC.Config.Sub.Reusable.ScriptDefinition ScriptEndDef = new ARC.Config.Sub.Reusable.ScriptDefinition();
        public string I2CAddress = "0xa2";
        public int TALBERELIndex;
    }
}
