/*
 * Holds five movement scripts (forward, right, reverse, left and stop), plus a pause flag and a
 * speed. Ten string properties feed them, one for script text and one for Blockly XML per
 * direction. Each one ignores the exact empty string, copies any other text into EZScript or
 * BlocklyXML of its ScriptDefinition, and always reads as empty.
 */
using ARC.Config.Sub.Reusable;

namespace ARC.Config.Sub
{
    public class MovementScript
    {
        public bool Paused;

        /// <summary>
        /// Setting this to "" leaves ScriptForward unchanged, and any other text replaces
        /// ScriptForward.EZScript. BlocklyXML changes only through MovementScriptForwardXML.
        /// </summary>
        public string MovementScriptForward { get { return string.Empty; } set { if (value != string.Empty) { ScriptForward.EZScript = value; } } }
        public string MovementScriptForwardXML { get { return string.Empty; } set { if (value != string.Empty) { ScriptForward.BlocklyXML = value; } } }
        public string MovementScriptRight { get { return string.Empty; } set { if (value != string.Empty) { ScriptRight.EZScript = value; } } }
        public string MovementScriptRightXML { get { return string.Empty; } set { if (value != string.Empty) { ScriptRight.BlocklyXML = value; } } }
        public string MovementScriptReverse { get { return string.Empty; } set { if (value != string.Empty) { ScriptReverse.EZScript = value; } } }
        public string MovementScriptReverseXML { get { return string.Empty; } set { if (value != string.Empty) { ScriptReverse.BlocklyXML = value; } } }
        public string MovementScriptLeft { get { return string.Empty; } set { if (value != string.Empty) { ScriptLeft.EZScript = value; } } }
        public string MovementScriptLeftXML { get { return string.Empty; } set { if (value != string.Empty) { ScriptLeft.BlocklyXML = value; } } }
        public string MovementScriptStop { get { return string.Empty; } set { if (value != string.Empty) { ScriptStop.EZScript = value; } } }
        public string MovementScriptStopXML { get { return string.Empty; } set { if (value != string.Empty) { ScriptStop.BlocklyXML = value; } } }

        public ScriptDefinition ScriptForward = new ScriptDefinition();
        public ScriptDefinition ScriptRight = new ScriptDefinition();
        public ScriptDefinition ScriptReverse = new ScriptDefinition();
        public ScriptDefinition ScriptLeft = new ScriptDefinition();
        public ScriptDefinition ScriptStop = new ScriptDefinition();

        /// <summary>
        /// This byte field is initialized from MovementManager.MAX_SPEED, so that constant's value
        /// has to fit in a byte (0 to 255).
        /// </summary>
        public byte MovementSpeedValue = MovementManager.MAX_SPEED;
    }
}
