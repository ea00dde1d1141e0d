/*
 * Implements console-style script functions. log, info and warn each pass text to
 * JavascriptEngine.RaiseOnResult, error throws, and LogToARC writes to TALBERELManager.Log. count
 * and time keep per-label state in two dictionaries for the life of the helper. The no-argument
 * overloads use the empty string, so all unnamed timers or counters share one slot. time must come
 * before timeEnd with the same key, and DisposeOverride stops any running stopwatches before
 * dropping both dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace ARC.Scripting.JavaScript.Helpers
{

    [ObfuscationAttribute(Exclude = true, ApplyToMembers = true)]
    internal class Console : DynamicCommandTemplate
    {
        #region constructor
        public Console(JavascriptEngine engine) : base(engine, "Console", "Console methods") { }
        #endregion
        #region variables

        /// <summary>
        /// Counter per label. Entries are only removed when the helper is disposed.
        /// </summary>
        private Dictionary<string, int> _countDict = new Dictionary<string, int>();
        /// <summary>
        /// Running stopwatch per label. An entry exists only between time(key) and the matching
        /// timeEnd(key).
        /// </summary>
        private Dictionary<string, Stopwatch> _timeSW = new Dictionary<string, Stopwatch>();

        #endregion
        #region Dispose
        protected override void DisposeOverride()
        {
            _countDict.Clear();
            _countDict = null;
            // Every stopwatch is stopped before the dictionary is cleared, so no timer keeps
            // counting after disposal.
            foreach (KeyValuePair<string, Stopwatch> kvp in _timeSW)
            {
                kvp.Value.Stop();
            }
            _timeSW.Clear();
            _timeSW = null;

        }


        #endregion

        public void LogToARC(string txt)
        {
            TALBERELManager.Log(txt);
        }

        //begins a timer without a key
        public void time()
        {
            time(string.Empty);
        }

        //begins a timer for the key specified
        public void time(string key)
        {
            // A second time(key) without a timeEnd throws instead of restarting, so the first
            // start time is kept.
            if (_timeSW.ContainsKey(key))
            {
                throw new Exception(string.Format("Timer {0} already exist.", key));
            }
            _timeSW.Add(key, new Stopwatch());
            _timeSW[key].Start();
        }

        //ends the timer and reports the elapsed time
        public void timeEnd()
        {
            timeEnd(string.Empty);
        }

        public void timeEnd(string key)
        {
            if (!_timeSW.ContainsKey(key))
            {
                throw new Exception(string.Format("Timer {0} doesn't exist.", key));
            }

            _timeSW[key].Stop();

            // Elapsed is reported as a TimeSpan string, so 1.5 seconds gives 00:00:01.5000000. The
            // key is then removed so the same label can be timed again.
            JavascriptEngine.RaiseOnResult(_timeSW[key].Elapsed.ToString());
            _timeSW.Remove(key);
        }

        //emits a warning message to the log
        public void warn()
        {
            warn(string.Empty);
        }

        public void warn(string txt)
        {
            JavascriptEngine.RaiseOnResult(txt);
            
        }

        //emits a info message to the log
        public void info()
        {
            info(string.Empty);
        }

        public void info(string txt)
        {
            JavascriptEngine.RaiseOnResult(txt);
        }

        //throws an error with the message
        public void error()
        {
            error(string.Empty);
        }

        public void error(string txt)
        {
            // The message becomes a script error. The no-argument error() throws with an empty
            // message.
            throw new Exception(txt);
        }

        //logs information to the log
        public void log()
        {
            log(string.Empty);
        }

        public void log(string txt)
        {
            JavascriptEngine.RaiseOnResult(txt);
        }

        //count occurrences
        public void count()
        {
            count(string.Empty);
        }

        public void count(string key)
        {
            if (_countDict.ContainsKey(key))
            {
                // Example: calling count("a") three times reports 1, then 2, then 3.
                _countDict[key]++;
            }
            else
            {
                _countDict.Add(key, 1);
            }
            JavascriptEngine.RaiseOnResult(_countDict[key].ToString());
        }

     
    }
}
