/*
 * Abstract base that holds a JavaScript engine wrapper, the name under which a command object is
 * exposed to scripts, and a display description; ToString returns that description.
 */
using Jint;

namespace ARC.Scripting
{
    public abstract class DynamicCommandTemplate : TALBEREL.DisposableBase
    {
        public string JavaScriptObjectName { get; private set; }
        public string FriendlyDescription { get; private set; }
        public ARC.Scripting.JavaScript.JavascriptEngine JavascriptEngine { get; private set; }

        /// <summary>
        /// Reads through JavascriptEngine on every access, so it follows whatever Jint engine that
        /// wrapper currently holds.
        /// </summary>
        public Jint.Engine Engine { get => JavascriptEngine.JintEngine; }

        public DynamicCommandTemplate(ARC.Scripting.JavaScript.JavascriptEngine javascriptEngine, string javascriptObjectName, string friendlyDescription)
        {
            JavascriptEngine = javascriptEngine;
            JavaScriptObjectName = javascriptObjectName;
            FriendlyDescription = friendlyDescription;
        }

        public override string ToString()
        {
            return FriendlyDescription;
        }
    }
}
