using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using Jint;

namespace ARC
{
    /// <summary>
    /// Stopping a script, which Jint 2.10.4 cannot do by itself. RequestCancellation sets a
    /// timeout of one tick in the engine's Options (internal in 2.10.4, so read by reflection),
    /// so Jint throws before the next statement, also in an endless loop, and Execute(source, bool)
    /// turns that into CancelledException. Helpers that wait in C# poll CancelRequested. (Jint's
    /// debugger step hook could stop it too, but makes scripts about 75 times slower.)
    /// </summary>
    public static class JintExtensions
    {
        class State
        {
            public Options Options;
            public volatile bool Cancel;
            public volatile bool AllowLoops = true;
            public int Running;
        }

        static readonly ConditionalWeakTable<Engine, State> _states = new ConditionalWeakTable<Engine, State>();
        static readonly PropertyInfo _options = typeof(Engine).GetProperty("Options", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

        extension(Engine engine)
        {
            /// <summary>
            /// Set by RequestCancellation until the next Execute(source, bool).
            /// </summary>
            public bool CancelRequested => state(engine).Cancel;

            /// <summary>
            /// The flag of the running Execute: false while a single line runs, so waits return at
            /// once, as they do for a single EZ-Script line.
            /// </summary>
            public bool AllowLoops => state(engine).AllowLoops;

            public void RequestCancellation()
            {
                State s = state(engine);
                lock (s)
                {
                    s.Cancel = true;
                    if (s.Running > 0)
                        timeout(engine, s, TimeSpan.FromTicks(1));
                }
            }

            /// <summary>
            /// Runs source with loops and waits allowed or not (see AllowLoops); a stop request
            /// ends it with CancelledException.
            /// </summary>
            public Engine Execute(string source, bool allowLoops)
            {
                State s = state(engine);
                lock (s)
                {
                    s.Cancel = false;
                    s.AllowLoops = allowLoops;
                    s.Running++;
                    timeout(engine, s, TimeSpan.Zero);
                }
                try
                {
                    return engine.Execute(source);
                }
                catch (TimeoutException) when (s.Cancel)
                {
                    throw new Jint.Runtime.CancelledException();
                }
                finally
                {
                    lock (s)
                    {
                        if (--s.Running == 0)
                            timeout(engine, s, TimeSpan.Zero);
                    }
                }
            }
        }

        static State state(Engine engine) => _states.GetValue(engine, e => new State { Options = (Options)_options.GetValue(e) });

        /// <summary>
        /// Zero means no timeout; Jint reads the interval when the ticks are reset.
        /// </summary>
        static void timeout(Engine engine, State s, TimeSpan interval)
        {
            s.Options.TimeoutInterval(interval);
            engine.ResetTimeoutTicks();
        }
    }
}

namespace Jint.Runtime
{
    /// <summary>
    /// Thrown by Execute(source, bool) when the script was stopped.
    /// </summary>
    public class CancelledException : Exception
    {
        public CancelledException() : base("The script was stopped")
        {
        }
    }
}
