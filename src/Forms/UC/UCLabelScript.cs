/*
 * Implements a label that periodically evaluates its Script as an expression and displays the
 * resulting string. A System.Timers timer fires every Interval milliseconds, default 1000, and the
 * evaluation runs on the main thread. UpdateDisplay forces an immediate refresh. Dispose stops and
 * releases the timer.
 */
using System;
using System.Timers;

using ExpressionEvaluation;

using Xamarin.Forms;

namespace ARC.Forms.UC
{
    public class UCLabelScript : Label, IDisposable
    {
        private ExpressionEval _expr;
        private Timer _timer;
        private bool _disposed = false;

        /// <summary>
        /// Interval is in milliseconds and is passed straight to the timer; the getter truncates
        /// the double.
        /// </summary>
        public int Interval { get { return (int)_timer.Interval; } set { _timer.Interval = (double)value; } }
        public string Name = string.Empty;
        public string Script = string.Empty;


        public UCLabelScript(string name)
            : base()
        {
            Name = name;
            HorizontalOptions = LayoutOptions.Start;
            VerticalOptions = LayoutOptions.Start;
            HorizontalTextAlignment = TextAlignment.Start;
            VerticalTextAlignment = TextAlignment.Center;

            // The evaluator is created with a null EZScript engine.
            _expr = new ExpressionEval((ARC.Scripting.EZScript.ScriptEngineEZScript)null);

            _timer = new Timer();
            _timer.Elapsed += _timer_Elapsed;
            _timer.Interval = (double)1000;
            // The timer starts in the constructor, so the text begins updating as soon as Script
            // is assigned.
            _timer.Start();
        }

        public void UpdateDisplay()
        {
            // Calls the elapsed handler directly with null arguments, which it never reads.
            _timer_Elapsed(null, null);
        }

        void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // An empty Script skips evaluation and leaves Text as it was.
            if (Script == string.Empty)
                return;

            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    _expr.Expression = Script;
                    Text = _expr.EvaluateString();
                }
                catch { }
            });
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposing && !_disposed)
            {
                if (_timer != null)
                {
                    _timer.Stop();
                    _timer.Dispose();
                    _timer = null;
                }
                _disposed = true;
            }
            GC.SuppressFinalize(this);
        }
    }
}
