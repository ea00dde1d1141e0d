/*
 * A picker whose selected index is mirrored in a named script variable. User selections write the
 * index into the variable and start the on-change script. A two-second timer reads the variable
 * back and moves the selection when a script changes it. The value -1 means nothing is selected.
 * Dispose stops the timer and releases the executor.
 */
using ARC.Scripting.EZScript;
using System;
using System.Linq;
using Xamarin.Forms;

namespace ARC.Forms.UC
{
    public class UCCombobox : UIHelpers.UIPicker, IDisposable
    {
        System.Timers.Timer _timer = null;

        string _variableName = string.Empty;

        public string Name = string.Empty;

        ARC.Config.Sub.Reusable.ScriptDefinition _script = null;
        Scripting.Executor _executor = null;

        bool _disposed = false;

        public UCCombobox(Config.Sub.InterfaceBuilderCfgObject cfg)
        {
            Name = cfg.GUID;
            _variableName = cfg.VariableName;

            AddItems(cfg.Keys);

            // -1 is written as the default when the variable is missing. A stored value outside 0
            // to Items.Count - 1 leaves the picker unselected.
            if (Scripting.VariableManager.DoesVariableExist(_variableName) == false)
                Scripting.VariableManager.SetVariable(_variableName, -1);
            else
            {
                int val = Helper.GetInt(Scripting.VariableManager.GetVariable(_variableName));
                if (val >= 0 && val < Items.Count)
                    SelectedIndex = val;
            }

            _script = cfg.ScriptOnChangeDef;
            
            // Subscribed after the initial SelectedIndex is set, so restoring the stored value
            // neither writes it back nor runs the script.
            this.SelectedIndexChanged += UCCombobox_SelectedIndexChanged;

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

        #region "Events"
        /// <summary>
        /// UC Combobox_Selected Index Changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UCCombobox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // After Dispose the executor is null, so selections made then neither update the
            // variable nor run the script.
            if (_executor == null)
                return;

            // The index is written first so that the script started next reads the new selection.
            Scripting.VariableManager.SetVariable(_variableName, SelectedIndex);
            _executor.StartScriptASync(_script);
        }
        #endregion

        /// <summary>
        /// Timer executes every two seconds to see if someone changed value of variable in script
        /// and update combobox!
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Any exception while reading or converting the variable is swallowed, so the timer
            // keeps running.
            try
            {
                if (Scripting.VariableManager.DoesVariableExist(_variableName))
                {
                    int keyVal = Helper.GetInt(Scripting.VariableManager.GetVariable(_variableName));
                    // -1 means nothing is selected; the picker keeps its current selection rather
                    // than being cleared.
                    if (keyVal == -1)
                        return;

                    if (keyVal < Items.Count)
                    {
                        // The timer ticks on a worker thread, so the picker is changed on the main
                        // thread. When the index actually differs, Picker raises
                        // SelectedIndexChanged, so the handler writes the same value back and runs
                        // the on-change script.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            SelectedIndex = keyVal;
                        });
                    }
                }
            }
            catch
            {

            }
        }
    }
}
