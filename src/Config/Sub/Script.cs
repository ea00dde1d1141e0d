/*
 * Keeps one script in a ScriptDefinition, plus two flags. Code and BlocklyXML always read as empty
 * and only forward non-empty text into that definition.
 */
using TALBEREL;
using System;

namespace ARC.Config.Sub
{
    [Serializable]
    public class Script
    {
        /// <summary>
        /// Setting Code writes EZScript and setting BlocklyXML writes BlocklyXML, so both can be
        /// loaded into the same definition in either order.
        /// </summary>
        public string Code
        {
            get { return string.Empty; }
            set { if (value != string.Empty) ScriptDefinition.EZScript = value; }
        }

        public string BlocklyXML
        {
            get { return string.Empty; }
            set { if (value != string.Empty) ScriptDefinition.BlocklyXML = value; }
        }
        public ARC.Config.Sub.Reusable.ScriptDefinition ScriptDefinition = new ARC.Config.Sub.Reusable.ScriptDefinition();
        public bool ScriptReportProgress;
        public bool RoboScratchModule;
    }
}
