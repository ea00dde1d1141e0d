/*
 * Chatbot settings: a placeholder bot id, a customer name, a speak flag, a response variable, and
 * a response script that is filled through two properties that only take writes.
 */
using ARC.Config.Sub.Reusable;
using System;

namespace ARC.Config.Sub
{
    [Serializable]
    public class PandoraBots
    {
        public bool EZBv4;

        public string BotId = "YOUR_BOT_ID";
        /// <summary>
        /// Environment.UserName is read when the object is created, so each new config starts with
        /// the current OS user's name.
        /// </summary>
        public string CustomerName = System.Environment.UserName;
        public bool Speak = true;

        public string ResponseScript { get { return string.Empty; } set { if (value != string.Empty) { ScriptResponse.EZScript = value; } } }
        public string ResponseScriptXML { get { return string.Empty; } set { if (value != string.Empty) { ScriptResponse.BlocklyXML = value; } } }

        public string ResponseVariable = "$pandoraResponse";

        public ScriptDefinition ScriptResponse = new ScriptDefinition();
    }
}
