/*
 * A Forms button that starts or stops a script with each click and shows by its colors whether the
 * script is running. The constructor creates one Executor named after the button and subscribes to
 * its start and done events. A click stops the script if one is running and otherwise starts
 * Script. The executor's OnStart and OnDone handlers then apply the running or stopped colors on
 * the main thread. Dispose detaches every handler, stops the script and releases the executor.
 */
using ARC.Scripting;
using System;
using Xamarin.Forms;

namespace ARC.Forms.UC
{
    public class UCButtonCSharp : Button, IDisposable
    {

        /// <summary>
        /// Set to null by Dispose, which first removes the Clicked handler, so a later click never
        /// reaches the null field.
        /// </summary>
        private Executor _executor;
        private bool _disposed;

        public string Name = String.Empty;
        /// <summary>
        /// These four colors are read only when OnStart or OnDone fires, so changing them takes
        /// effect at the next start or stop.
        /// </summary>
        public Color ColorBGRunning = Color.Red;
        public Color ColorFGRunning = Color.White;
        public Color ColorBGStopped = Color.Green;
        public Color ColorFGStopped = Color.White;
        /// <summary>
        /// Passed to StartScriptASync on each click that finds no script running, so a replacement
        /// here is used from the next start on.
        /// </summary>
        public Config.Sub.Reusable.ScriptDefinition Script = new Config.Sub.Reusable.ScriptDefinition();


        public UCButtonCSharp(string name)
        {
            this.Name = name;

            this.Clicked += ButtonCSharp_Click;

            _executor = new Executor(this.Name);
            _executor.OnStart += Compiler_OnStart;
            _executor.OnDone += Compiler_OnDone;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Makes a second Dispose call do nothing, because the executor is already null by
                // then.
                if (_disposed == false)
                {
                    this.Clicked -= ButtonCSharp_Click;

                    _executor.OnStart -= Compiler_OnStart;
                    _executor.OnDone -= Compiler_OnDone;

                    _executor.StopScript();
                    _executor.Dispose();
                    _executor = null;

                    _disposed = true;
                }
            }
            GC.SuppressFinalize(this);
        }

        private async void ButtonCSharp_Click(object sender, EventArgs e)
        {
            // The drop to 0.1 opacity and the 250 ms fade back to 1 at the end are only visual
            // feedback; the start or stop call runs before the fade.
            this.Opacity = 0.1;

            if(_executor.IsScriptRunning)
            {
                _executor.StopScript();
            }
            else
            {
                // Not awaited; the colors change later, when the executor raises OnStart.
                _executor.StartScriptASync(Script);
            }

            await ViewExtensions.FadeTo(this, 1, 250);
        }

        private void Compiler_OnDone(string compilerName, TimeSpan timeTook)
        {
            // Color changes are posted to the main thread, so the executor may raise this event
            // from any thread.
            Device.BeginInvokeOnMainThread(() => {
                this.BackgroundColor = ColorBGStopped;
                this.TextColor = ColorFGStopped;
                return;
            });
        }

        private void Compiler_OnStart(string compilerName)
        {
            Device.BeginInvokeOnMainThread(() => {
                this.BackgroundColor = ColorBGRunning;
                this.TextColor = ColorFGRunning;
                return;
            });
        }
    }
}
