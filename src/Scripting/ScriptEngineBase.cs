/*
 * Base for script engines. It holds the engine's name and the events through which a run reports
 * start, output, errors and completion, each raised with that name. The Raise methods are public
 * so the engine and the objects it exposes can report. The abstract members cover blocking or
 * queued starts, single-line execution, stopping, and whether a script is running.
 */
using System;

namespace ARC.Scripting
{
    public abstract class ScriptEngineBase : TALBEREL.DisposableBase
    {
        /// <summary>
        /// Set once in the constructor and passed as the first argument of every event.
        /// </summary>
        public string CompilerName { get; private set; }

        public delegate void OnStartHandler(string compilerName);
        public event OnStartHandler OnStart;
        public void RaiseOnStart()
        {
            OnStart?.Invoke(CompilerName);
        }

        public delegate void OnDoneHandler(string compilerName, TimeSpan timeTook);
        public event OnDoneHandler OnDone;
        public void RaiseOnDone(TimeSpan timeTook)
        {
            OnDone?.Invoke(CompilerName, timeTook);
        }

        public delegate void OnResultHandler(string compilerName, string resultTxt);
        public event OnResultHandler OnResult;
        public void RaiseOnResult(string resultTxt)
        {
            OnResult?.Invoke(CompilerName, resultTxt);
        }

        public delegate void OnErrorHandler(string compilerName, string errorMessage);
        public event OnErrorHandler OnError;
        public void RaiseOnError(string errorMessage)
        {
            OnError?.Invoke(CompilerName, errorMessage);
        }

        public ScriptEngineBase(string compilerName)
        {
            CompilerName = compilerName;
        }

        /// <summary>
        /// The JavaScript engine's version reflects full runs only.
        /// </summary>
        public abstract bool IsScriptRunning { get; }
        public abstract void StopScript();
        public abstract void StartScriptASync(string script);
        public abstract void StartScriptBlocking(string script);
        public abstract string ExecuteScriptSingleLine(string line);
    }
}
