/*
 * Shows a two-state image checkbox that is kept in step with a named script variable in both
 * directions. A tap flips Checked, swaps the image, writes the new value into the variable and
 * starts the on-change script. A two-second timer reads the variable back, so a change made by a
 * script also swaps the image and runs the script. The tap handler, the timer and Dispose share
 * Checked, _lastChecked and the executor. Dispose stops the timer and releases the executor.
 */
using ARC.Scripting.EZScript;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ARC.Forms.UC
{
    public class CheckboxScript : Image, IDisposable
    {
        /// <summary>
        /// Current state, shared between the tap handler and the timer thread; it mirrors the
        /// script variable named by _variableName.
        /// </summary>
        public bool Checked = false;

        string _variableName = string.Empty;
        /// <summary>
        /// Polls the script variable every two seconds; its Elapsed events run off the UI thread,
        /// so image changes made from it are posted to the main thread.
        /// </summary>
        System.Timers.Timer _timer = null;

        public string Name = string.Empty;

        ARC.Config.Sub.Reusable.ScriptDefinition _script = null;

        Scripting.Executor _executor = null;

        ImageSource _imageStopped = null;
        ImageSource _imageRunning = null;

        bool _disposed = false;

        /// <summary>
        /// State last acted on; comparing it with Checked in the timer is how a change made by a
        /// script is told apart from one already handled.
        /// </summary>
        bool _lastChecked = false;

        public CheckboxScript(Config.Sub.InterfaceBuilderCfgObject cfg)
            : base()
        {
            Name = cfg.GUID;
            _variableName = cfg.VariableName;
            // An existing variable wins over the default false, so a rebuilt checkbox shows the
            // script's value; otherwise the variable is created holding false. The variable counts
            // as checked only when Helper.GetTrueOrFalse reports True.
            if (Scripting.VariableManager.DoesVariableExist(_variableName) == false)
                Scripting.VariableManager.SetVariable(_variableName, Checked);
            else
                Checked = Helper.GetTrueOrFalse(Scripting.VariableManager.GetVariable(_variableName)) == Helper.TrueFalseEnum.True;

            Aspect = Aspect.Fill;
            BackgroundColor = Color.Transparent;

            // Each image load calls the factory for a new MemoryStream over the same byte array,
            // so the source can be read more than once.
            _imageRunning = ImageSource.FromStream(() => new System.IO.MemoryStream(cfg.ImageRunning));
            _imageStopped = ImageSource.FromStream(() => new System.IO.MemoryStream(cfg.ImageStopped));

            if (Checked)
            {
                this.Source = _imageRunning;
            }
            else
            {
                this.Source = _imageStopped;
            }

            _lastChecked = Checked;

            _script = cfg.ScriptOnChangeDef;

            GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Xamarin.Forms.Command(async () =>
                {
                    await ButtonCSharp_Click();
                })
            });

            _executor = new Scripting.Executor(Name);

            _timer = new System.Timers.Timer();
            _timer.Interval = 2000;
            _timer.Elapsed += _timer_Elapsed;
            _timer.Start();
        }


        /// <summary>
        /// Dispose void
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Dispose void
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(bool disposing)
        {
            // Stops the timer before disposing it and nulls the executor, so taps after this
            // return at once; _disposed makes calls after the first do nothing.
            if (disposing)
            {
                if (!_disposed)
                {
                    if (_timer != null)
                    {
                        _timer.Stop();
                        _timer.Dispose();
                    }
                    _timer = null;

                    if (_executor != null)
                        _executor.Dispose();

                    _executor = null;

                    _disposed = true;
                }
            }
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Image C# button Click
        /// </summary>
        async Task ButtonCSharp_Click()
        {
            if (_executor == null)
                return;

            // Drops opacity to 0.1 so the FadeTo at the end gives a 500 ms flash.
            this.Opacity = 0.1;
            Checked = !Checked;
            // _lastChecked is updated before the variable is written, so the next timer tick sees
            // no difference and does not run the script a second time for this tap.
            _lastChecked = Checked;
            
            if (Checked)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.Source = _imageRunning;
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.Source = _imageStopped;
                });
            }
            Scripting.VariableManager.SetVariable(_variableName, Checked);
            // The script is started without being awaited, so the flash animation runs alongside
            // it.
            _executor.StartScriptASync(_script);

            await this.FadeTo(1, 500);
        }

        /// <summary>
        /// Timer elapsed to check if anything changed by the script files
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Any exception from the lookup, the conversion or the executor is swallowed, so the
            // timer keeps ticking.
            try
            {
                if (Scripting.VariableManager.DoesVariableExist(_variableName))
                {
                    Checked = Helper.GetTrueOrFalse(Scripting.VariableManager.GetVariable(_variableName)) == Helper.TrueFalseEnum.True;
                    if (_lastChecked != Checked)
                    {
                        _lastChecked = Checked;
                        if (Checked)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                this.Source = _imageRunning;
                            });
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                this.Source = _imageStopped;
                            });
                        }

                        // Runs the on-change script for changes made by other scripts too, not
                        // only for taps.
                        _executor.StartScriptASync(_script);
                    }
                }
            }
            catch
            {

            }
        }
    }

}
