/*
 * Shows an image button that toggles a script. Clicking stops Script if the executor reports it
 * running, and starts it otherwise. The executor's start and done events swap the shown image
 * between ImageRunning and ImageStopped. Dispose unhooks those events and stops and disposes the
 * executor.
 */
using System;
using System.Timers;

using Xamarin.Forms;

namespace ARC.Forms.UC
{
    public class UCImageButtonCSharp : ImageButton, IDisposable
    {
        private ARC.Scripting.Executor _executor = null;
        private ImageSource _imageStopped;
        private ImageSource _imageRunning;
        private bool _disposed = false;

        public ImageSource ImageStopped
        {
            get { return _imageStopped; }
            // Setting ImageStopped also displays it immediately and makes the background
            // transparent. ImageRunning is shown only when the executor reports a start.
            set { _imageStopped = value; Source = _imageStopped; BackgroundColor = Color.Transparent; }
        }

        public ImageSource ImageRunning
        {
            get { return _imageRunning; }
            set { _imageRunning = value; }
        }

        public string Name = string.Empty;
        public Config.Sub.Reusable.ScriptDefinition Script = new Config.Sub.Reusable.ScriptDefinition();

        public UCImageButtonCSharp(string name)
            : base()
        {
            Aspect = Aspect.Fill;
            Name = name;
            this.Clicked += UCImageButtonCSharp_Clicked;

            // Each button owns its own executor, named after the button.
            _executor = new Scripting.Executor(Name);
            _executor.OnStart += _compiler_OnStart;
            _executor.OnDone += _compiler_OnDone;
        }

        async void UCImageButtonCSharp_Clicked(object sender, EventArgs e)
        {
            // The button drops to 0.1 opacity and fades back to full over 500 ms as click
            // feedback, whichever branch runs.
            Opacity = 0.1;

            if (_executor.IsScriptRunning)
                _executor.StopScript();
            else
                _executor.StartScriptASync(Script);

            await this.FadeTo(1, 500);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            // The _disposed flag makes a second Dispose call skip the teardown.
            if (disposing && !_disposed)
            {
                GestureRecognizers.Clear();
                _executor.OnStart -= _compiler_OnStart;
                _executor.OnDone -= _compiler_OnDone;
                _executor.StopScript();
                _executor.Dispose();
                _executor = null;
                _disposed = true;
            }
            GC.SuppressFinalize(this);
        }

        void _compiler_OnDone(string compilerName, TimeSpan timeTook)
        {
            // Source is a UI property, so the image change is posted to the main thread.
            Device.BeginInvokeOnMainThread(() => { Source = _imageStopped; });
        }

        void _compiler_OnStart(string compilerName)
        {
            Device.BeginInvokeOnMainThread(() => { Source = _imageRunning; });
        }
    }
}
