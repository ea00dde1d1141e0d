/*
 * Keeps the script console's command list, which starts as one empty string rather than as an
 * empty array.
 */
using System;

namespace ARC.Config.Sub
{
    [Serializable]
    public class ScriptConsole
    {

        public string[] ScriptConsoleCommandList = new string[] { string.Empty };
    }
}
