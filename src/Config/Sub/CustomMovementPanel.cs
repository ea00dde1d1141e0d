/*
 * Holds the scripts of a custom movement panel, with one ScriptDefinition per direction, one for
 * stop and one for speed change. Left and right speed values start at MovementManager.MAX_SPEED.
 * The string properties are write-only feeders. Each reads back as string.Empty and copies a
 * non-empty value into the EZScript or BlocklyXML of its matching definition. Given an empty
 * string, it leaves the definition unchanged.
 */
using ARC.Config.Sub.Reusable;
using TALBEREL;

namespace ARC.Config.Sub
{
    public class CustomMovementPanel
    {
        /// <summary>
        /// Each script starts as a new empty ScriptDefinition, so the setters below do not meet a
        /// null target unless a field is replaced.
        /// </summary>
        public ScriptDefinition ScriptForward = new ScriptDefinition();
        public ScriptDefinition ScriptRight = new ScriptDefinition();
        public ScriptDefinition ScriptReverse = new ScriptDefinition();
        public ScriptDefinition ScriptLeft = new ScriptDefinition();
        public ScriptDefinition ScriptStop = new ScriptDefinition();
        public ScriptDefinition ScriptSpeedChanged = new ScriptDefinition();
        /// <summary>
        /// Speeds are bytes, so stored values stay within 0 to 255.
        /// </summary>
        public byte MovementLeftSpeedValue = MovementManager.MAX_SPEED;
        public byte MovementRightSpeedValue = MovementManager.MAX_SPEED;
        /// <summary>
        /// Copies only text that differs from string.Empty; null differs and is copied. Setting
        /// "go" and then "" leaves EZScript as "go".
        /// </summary>
        public string MovementScriptForward
        {
            get { return string.Empty; }
            set
            {
                if (value != string.Empty)
                    ScriptForward.EZScript = value;
            }
        }
        /// <summary>
        /// XML counterpart, writing ScriptForward.BlocklyXML independently of EZScript.
        /// </summary>
        public string MovementScriptForwardXML
        {
            get { return string.Empty; }
            set
            {
                if (value != string.Empty)
                    ScriptForward.BlocklyXML = value;
            }
        }
        /// <summary>
        /// The right, reverse, left and stop pairs follow the forward pattern, each bound to its
        /// own definition.
        /// </summary>
        public string MovementScriptRight
        {
            get { return string.Empty; }
            set
            {
                if (value != string.Empty)
                    ScriptRight.EZScript = value;
            }
        }
        public string MovementScriptRightXML
        {
            get { return string.Empty; }
            set
            {
                if (value != string.Empty)
                    ScriptRight.BlocklyXML = value;
            }
        }
        public string MovementScriptReverse
        {
            get { return string.Empty; }
            set
            {
                if (value != string.Empty)
                    ScriptReverse.EZScript = value;
            }
        }
        public string MovementScriptReverseXML
        {
            get { return string.Empty; }
            set
            {
                if (value != string.Empty)
                    ScriptReverse.BlocklyXML = value;
            }
        }
        public string MovementScriptLeft
        {
            get { return string.Empty; }
            set
            {
                if (value != string.Empty)
                    ScriptLeft.EZScript = value;
            }
        }
        public string MovementScriptLeftXML
        {
            get { return string.Empty; }
            set
            {
                if (value != string.Empty)
                    ScriptLeft.BlocklyXML = value;
            }
        }
        public string MovementScriptStop
        {
            get { return string.Empty; }
            set
            {
                if (value != string.Empty)
                    ScriptStop.EZScript = value;
            }
        }
        public string MovementScriptStopXML
        {
            get { return string.Empty; }
            set
            {
                if (value != string.Empty)
                    ScriptStop.BlocklyXML = value;
            }
        }
        /// <summary>
        /// Feeds ScriptSpeedChanged.EZScript under the same rules.
        /// </summary>
        public string MovementSpeedChanged
        {
            get { return string.Empty; }
            set
            {
                if (value != string.Empty)
                    ScriptSpeedChanged.EZScript = value;
            }
        }
        public string MovementSpeedChangedXML
        {
            get { return string.Empty; }
            set
            {
                if (value != string.Empty)
                    ScriptSpeedChanged.BlocklyXML = value;
            }
        }
    }

}
