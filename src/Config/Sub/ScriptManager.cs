/*
 * Holds a list of titled scripts. Each ScriptManagerConfig keeps its code in its own
 * ScriptDefinition, and its Code property only forwards non-empty text there.
 */
using System;

namespace ARC.Config.Sub
{
    [Serializable]
    public class ScriptManager
    {
        /// <summary>
        /// Starts as an empty array, not null, so it can be looped over at once.
        /// </summary>
        public ScriptManagerConfig[] Scripts = new ScriptManagerConfig[0];
    }

    public class ScriptManagerConfig
    {
        public string Title = string.Empty;

        public string Code
        {
            get { return string.Empty; }
            set { if (value != string.Empty) ScriptDefinition.EZScript = value; }
        }

        public ARC.Config.Sub.Reusable.ScriptDefinition ScriptDefinition = new ARC.Config.Sub.Reusable.ScriptDefinition();
    }
}
