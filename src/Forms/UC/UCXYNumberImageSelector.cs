/*
 * Xamarin.Forms view that shows a background image and records touch positions as X and Y values
 * during a press. BindableTouchDown opens the drag. Each BindableTouchMove copies its coordinates
 * into the values unchanged and raises OnChange. BindableTouchUp closes the drag. The minimum and
 * maximum fields are not read here, so the values are in whatever units the caller passes.
 */
using TALBEREL;
using System;
using Xamarin.Forms;

namespace ARC.Forms.UC
{
    public class UCXYNumberImageSelector : View
    {

        public delegate void OnChangeHandler(UCXYNumberImageSelector sender);
        public event OnChangeHandler OnChange;
        bool _adjusting = false;
        private bool _disposed = false;

        public string Name = "";
        public object Param = new object();

        public int MinimumXValue = Servo.SERVO_MIN;
        public int MaximumXValue = Servo.SERVO_MAX;

        public int MinimumYValue = Servo.SERVO_MIN;
        public int MaximumYValue = Servo.SERVO_MAX;

        private int _valueX = 1;
        private int _valueY = 1;

        public UCXYNumberImageSelector(string name, byte[] imgData)
        {
            this.Name = name;
            SetImageBGData = imgData;

        }

        public void Dispose()
        {
            Dispose(true);
        }
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!_disposed)
                {
                    _disposed = true;
                }
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The default is an empty array, and the renderer treats an empty array as no image.
        /// </summary>
        public static readonly BindableProperty ImageBGDataProperty = BindableProperty.Create(
            "SetImageBGData", typeof(byte[]), typeof(UCXYNumberImageSelector), defaultValue: new byte[0], defaultBindingMode: BindingMode.OneWayToSource);
        public byte[] SetImageBGData
        {
            get { return (byte[])GetValue(ImageBGDataProperty); }
            set { SetValue(ImageBGDataProperty, value); }
        }

        /// <summary>
        /// Setting either value directly does not raise OnChange.
        /// </summary>
        public int ValueX
        {
            get { return _valueX; }
            set
            {
                _valueX = value;
            }
        }
        public int ValueY
        {
            get { return _valueY; }
            set
            {
                _valueY = value;
            }
        }

        public void BindableTouchDown(int x, int y)
        {
            _adjusting = true;
        }

        /// <summary>
        /// Moves outside a press are ignored. Otherwise the event fires on every move, even when
        /// the coordinates have not changed.
        /// </summary>
        public void BindableTouchMove(int x, int y)
        {
            if (!_adjusting)
                return;

            _valueX = x;
            _valueY = y;
            if (OnChange != null)
                OnChange(this);
        }

        public void BindableTouchUp(int x, int y)
        {
            _adjusting = false;
        }

    }
}
