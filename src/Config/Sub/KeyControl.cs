/*
 * A list of key bindings. Each KeyControlConfig names a key and holds a key-down script and a
 * key-up script. These are filled by Command properties that ignore the exact empty string and
 * always read as empty.
 */
using ARC.Config.Sub.Reusable;
using System;

namespace ARC.Config.Sub
{
    [Serializable]
    public class KeyControl
    {
        /// <summary>
        /// Starts with no bindings.
        /// </summary>
        public KeyControlConfig[] KeyControlList = new KeyControlConfig[] { };
    }

    public class KeyControlConfig
    {
        public string Key = string.Empty;

        public string Command { get { return string.Empty; } set { if (value != string.Empty) { ScriptKeyDown.EZScript = value; } } }
        public string CommandXML { get { return string.Empty; } set { if (value != string.Empty) { ScriptKeyDown.BlocklyXML = value; } } }

        public string CommandUp { get { return string.Empty; } set { if (value != string.Empty) { ScriptKeyUp.EZScript = value; } } }
        public string CommandUpXML { get { return string.Empty; } set { if (value != string.Empty) { ScriptKeyUp.BlocklyXML = value; } } }

        public ScriptDefinition ScriptKeyDown = new ScriptDefinition();
        public ScriptDefinition ScriptKeyUp = new ScriptDefinition();
    }
}
