/*
 * Provides a slider that reacts to every value change. When VariableName is non-empty, it stores
 * the new value in that script variable, then starts Script through its own executor. SliderValue
 * gives an integer view clamped to Minimum..Maximum. Dispose unhooks the handler and stops and
 * disposes the executor.
 */
using System;

using Xamarin.Forms;

namespace ARC.Forms.UC
{
    public class UCTrackBarCSharpScript : Slider, IDisposable
    {
        private ARC.Scripting.Executor _executor = null;
        private bool _disposed = false;

        public string Name = string.Empty, VariableName = string.Empty;
        public Config.Sub.Reusable.ScriptDefinition Script = new Config.Sub.Reusable.ScriptDefinition();

        public UCTrackBarCSharpScript(string name)
            : base()
        {
            Name = name;
            _executor = new ARC.Scripting.Executor(Name);
            ValueChanged += TrackBarCSharpScript_ValueChanged;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposing && !_disposed)
            {
                ValueChanged -= TrackBarCSharpScript_ValueChanged;
                _executor.StopScript();
                _executor.Dispose();
                _executor = null;
                _disposed = true;
            }
            GC.SuppressFinalize(this);
        }

        public int SliderValue
        {
            // The getter truncates the double value; for example, 45.7 reads as 45.
            get { return (int)Value; }
            set
            {
                // Out-of-range values are clamped; for example, with a range of 0 to 180, setting
                // 200 becomes 180 and setting -5 becomes 0.
                if (value < Minimum)
                    value = (int)Minimum;
                if (value > Maximum)
                    value = (int)Maximum;

                Value = (double)value;
            }
        }

        void TrackBarCSharpScript_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            if(VariableName != string.Empty)
                Scripting.VariableManager.SetVariable(VariableName, e.NewValue);

            // The script start runs on every change event, so a single drag calls StartScriptASync
            // once per intermediate value.
            if (_executor != null)
                _executor.StartScriptASync(Script);
        }
    }
}
