/*
 * Runs a script on one of two engines, an EZScript engine and a JavaScript engine, which are
 * created per instance under the same compiler name. init wires each engine's start, result, error
 * and done events to private handlers that raise the matching events on this object, so callers
 * subscribe once whichever engine runs. Each start or execute call picks the engine from the
 * script definition: JavaScript text wins when present, otherwise EZScript text, otherwise nothing
 * runs and Script is emptied. Disposal stops both engines, detaches the handlers and then disposes
 * the engines.
 */
using System;

namespace ARC.Scripting
{

    public class Executor : TALBEREL.DisposableBase
    {
        public string CompilerName { get; private set; }
        public ARC.Scripting.JavaScript.JavascriptEngine EngineJavaScript { get; private set; }
        public ARC.Scripting.EZScript.ScriptEngineEZScript EngineEZScript { get; private set; }
        /// <summary>
        /// Holds the text last chosen from a definition by a start or execute call, or the empty
        /// string when the definition held neither kind.
        /// </summary>
        public string Script { get; private set; }

        public event OnStartHandler OnStart;
        public event OnDoneHandler OnDone;
        public event OnResultHandler OnResult;
        public event OnErrorHandler OnError;

        public delegate void OnDoneHandler(string compilerName, TimeSpan timeTook);
        public delegate void OnErrorHandler(string compilerName, string errorMessage);
        public delegate void OnResultHandler(string compilerName, string resultTxt);
        public delegate void OnStartHandler(string compilerName);

        /// <summary>
        /// True when either engine reports a running script; the EZScript engine is asked first.
        /// </summary>
        public bool IsScriptRunning
        {
            get
            {
                if (EngineEZScript.IsScriptRunning == true)
                {
                    return true;
                }
                else if (EngineJavaScript.IsScriptRunning == true)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// With no name given, a new GUID string becomes the compiler name, so each such instance
        /// gets a distinct name.
        /// </summary>
        public Executor()
        {
            init(Guid.NewGuid().ToString());
        }

        public Executor(string compilerName)
        {
            init(compilerName);
        }

        /// <summary>
        /// Both constructors route here. Both engines receive the same name, which they pass back
        /// as the first argument of their events.
        /// </summary>
        private void init(string compilerName)
        {
            CompilerName = compilerName;

            EngineEZScript = new ARC.Scripting.EZScript.ScriptEngineEZScript(CompilerName);
            EngineEZScript.OnDone += engine_OnDone;
            EngineEZScript.OnResult += engine_OnResult;
            EngineEZScript.OnStart += engine_OnStart;
            EngineEZScript.OnError += engine_OnError;

            EngineJavaScript = new ARC.Scripting.JavaScript.JavascriptEngine(CompilerName);
            EngineJavaScript.OnDone += engine_OnDone;
            EngineJavaScript.OnResult += engine_OnResult;
            EngineJavaScript.OnStart += engine_OnStart;
            EngineJavaScript.OnError += engine_OnError;
        }

        public override string ToString()
        {
            return CompilerName;
        }

        /// <summary>
        /// Each handler raises this object's event with the engine's own arguments, and only when a
        /// subscriber is attached.
        /// </summary>
        private void engine_OnError(string compilerName, string errorMessage)
        {
            if (OnError != null) OnError(compilerName, errorMessage);
        }

        private void engine_OnStart(string compilerName)
        {
            if (OnStart != null) OnStart(compilerName);
        }

        private void engine_OnResult(string compilerName, string resultTxt)
        {
            if (OnResult != null) OnResult(compilerName, resultTxt);
        }

        private void engine_OnDone(string compilerName, TimeSpan timeTook)
        {
            if (OnDone != null) OnDone(compilerName, timeTook);
        }

        /// <summary>
        /// Stopping first lets a running script end before its engine loses these handlers. Both
        /// engines are then unhooked so they no longer call into this object, and only after that
        /// are they disposed.
        /// </summary>
        protected override void DisposeOverride()
        {
            StopScript();

            EngineEZScript.OnDone -= engine_OnDone;
            EngineEZScript.OnResult -= engine_OnResult;
            EngineEZScript.OnStart -= engine_OnStart;
            EngineEZScript.OnError -= engine_OnError;
            EngineEZScript.Dispose();

            EngineJavaScript.OnDone -= engine_OnDone;
            EngineJavaScript.OnResult -= engine_OnResult;
            EngineJavaScript.OnStart -= engine_OnStart;
            EngineJavaScript.OnError -= engine_OnError;
            EngineJavaScript.Dispose();
        }

        public void StopScript()
        {
            EngineEZScript.StopScript();
            EngineJavaScript.StopScript();
        }

        /// <summary>
        /// A script that is already running is stopped first, so a new call replaces whatever this
        /// executor was running.
        /// </summary>
        public void StartScriptASync(Config.Sub.Reusable.ScriptDefinition scriptDefinition)
        {
            if (IsScriptRunning == true)
            {
                StopScript();
            }


            // JavaScript is checked first, so a definition that holds both kinds of text runs only
            // the JavaScript.
            if (scriptDefinition.Javascript != string.Empty)
            {
                Script = scriptDefinition.Javascript;
                EngineJavaScript.StartScriptASync(Script);
            }
            else if (scriptDefinition.EZScript != string.Empty)
            {
                Script = scriptDefinition.EZScript;
                EngineEZScript.StartScriptASync(Script);
            }
            else
            {
                Script = string.Empty;
            }
        }

        /// <summary>
        /// Unlike the async form, this returns at once when a script is already running, without
        /// starting anything or changing Script.
        /// </summary>
        public void StartScriptBlocking(Config.Sub.Reusable.ScriptDefinition scriptDefinition)
        {
            if (IsScriptRunning == true)
            {
                return;
            }

            if (scriptDefinition.Javascript != string.Empty)
            {
                Script = scriptDefinition.Javascript;
                EngineJavaScript.StartScriptBlocking(Script);
            }
            else if (scriptDefinition.EZScript != string.Empty)
            {
                Script = scriptDefinition.EZScript;
                EngineEZScript.StartScriptBlocking(Script);
            }
            else
            {
                Script = string.Empty;
            }
        }


        /// <summary>
        /// Does not check IsScriptRunning. Returns the engine's result text, or the empty string
        /// when the definition holds neither kind of script.
        /// </summary>
        public string ExecuteScriptSingleLine(Config.Sub.Reusable.ScriptDefinition scriptDefinition)
        {
            string result = string.Empty;

            if (scriptDefinition.Javascript != string.Empty)
            {
                Script = scriptDefinition.Javascript;
                result = EngineJavaScript.ExecuteScriptSingleLine(Script);
            }
            else if (scriptDefinition.EZScript != string.Empty)
            {
                Script = scriptDefinition.EZScript;
                result = EngineEZScript.ExecuteScriptSingleLine(Script);
            }
            else
            {
                Script = string.Empty;
            }

            return result;
        }

        /// <summary>
        /// Lets callers check whether anything is listening for result text before relying on it.
        /// </summary>
        public bool IsOnResultAssigned { get { return OnResult != null; } }
    }



}
