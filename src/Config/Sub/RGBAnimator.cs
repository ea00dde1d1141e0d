/*
 * Holds the settings for one RGBAnimator: an RGBAnimatorConfig, names of action, frame and status
 * variables, start and end ScriptDefinitions, an I2C address string and a board index. The four
 * string properties always read as empty. When set with non-empty text, they copy it into
 * ScriptStartDef or ScriptEndDef, as EZScript or BlocklyXML.
 */
using TALBEREL.Classes;
using System;

namespace ARC.Config.Sub
{
    [Serializable]
    public class RGBAnimator
    {
        /// <summary>
        /// A non-empty value goes to ScriptStartDef.EZScript and an empty one is dropped. This
        /// property and ScriptStartXML write different members, so the order they are set in does
        /// not matter.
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
        public RGBAnimatorConfig RGBAnimatorConfig = new RGBAnimatorConfig();
        public string VariableAction = "$RGBAnimatorAction";
        public string VariableFrame = "$RGBAnimatorFrame";
        public string VariableIsRunning = "$RGBAnimatorStatus";
        /// <summary>
        /// The property setters write into the current object in this field. Assigning a new
        /// definition afterwards discards anything they forwarded.
        /// </summary>
        public ARC.Config.Sub.Reusable.ScriptDefinition ScriptStartDef = new ARC.Config.Sub.Reusable.ScriptDefinition();
        public ARC.Config.Sub.Reusable.ScriptDefinition ScriptEndDef = new ARC.Config.Sub.Reusable.ScriptDefinition();
        public string I2CAddress = "0xA0";
        public int TALBERELIndex;
    }
}
