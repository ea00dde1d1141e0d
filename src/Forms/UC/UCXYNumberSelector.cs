/*
 * Xamarin.Forms view holding a pair of integers that a drag steps up or down, by at most one per
 * move on each axis. BindableTouchDown switches to the touched background color and records the
 * start point. Each BindableTouchMove compares the new point with the last recorded one: moving
 * right increments X and moving up (a smaller y) increments Y, each within its bounds, and
 * OnChange is raised whether or not anything changed. BindableTouchUp restores the original color.
 * Colors are bindable so the renderer can mirror them.
 */
using TALBEREL;
using System;
using Xamarin.Forms;

namespace ARC.Forms.UC
{
    public class UCXYNumberSelector : View
    {

        public delegate void OnChangeHandler(UCXYNumberSelector sender);
        public event OnChangeHandler OnChange;
        bool _adjusting = false;
        private Color _origBGColor;
        private Color _touchedBGColor;
        private bool _disposed = false;

        public string Name = "";
        public object Param = new object();
        /// <summary>
        /// These bounds apply only to stepping during a drag; the starting values and the ValueX
        /// and ValueY setters are not clamped.
        /// </summary>
        public int MinimumXValue = Servo.SERVO_MIN;
        public int MaximumXValue = Servo.SERVO_MAX;

        public int MinimumYValue = Servo.SERVO_MIN;
        public int MaximumYValue = Servo.SERVO_MAX;


        private int _adjustY = -1;
        private int _adjustX = -1;
        private int _valueX = 1;
        private int _valueY = 1;


        public UCXYNumberSelector(string name, Color bgColor, Color touchedBGColor, Color textColor, int startValueX, int startValueY)
        {
            this.Name = name;
            _valueX = startValueX;
            _valueY = startValueY;
            _origBGColor = bgColor;
            _touchedBGColor = touchedBGColor;
            this.BackgroundColor = bgColor;
            this.ForeColor = textColor;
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

        public static readonly BindableProperty ForeColorProperty = BindableProperty.Create(
            "ForeColor", typeof(Color), typeof(UCXYNumberSelector), defaultValue: Color.White, defaultBindingMode: BindingMode.OneWayToSource);
        public Color ForeColor
        {
            get { return (Color)GetValue(ForeColorProperty); }
            set { SetValue(ForeColorProperty, value); }
        }

        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(
            "BackgroundColor", typeof(Color), typeof(UCXYNumberSelector), defaultValue: Color.Black, defaultBindingMode: BindingMode.OneWayToSource);
        public Color BackgroundColor
        {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        public void BindableTouchDown(int x, int y)
        {
            // The background change reaches the screen through the renderer's handling of
            // BackgroundColorProperty changes.
            BackgroundColor = _touchedBGColor;
            _adjustY = y;
            _adjustX = x;
            _adjusting = true;
        }

        public void BindableTouchMove(int x, int y)
        {
            if (!_adjusting)
                return;

            int adj = 1;
            // The reference point moves only when the pointer passes the one-unit threshold. From
            // a recorded y of 200, a move to 190 satisfies 190 < 199, so Y rises by one if it is
            // below MaximumYValue, and 190 becomes the reference; a move of exactly one unit
            // changes nothing.
            if (y < _adjustY - adj)
            {
                _adjustY = y;
                {
                    if (_valueY < MaximumYValue)
                    {
                        _valueY++;
                    }
                }
            }
            if (y > _adjustY + adj)
            {
                _adjustY = y;
                {
                    if (_valueY > MinimumYValue)
                    {
                        _valueY--;
                    }
                }
            }
            // The X axis is checked independently, so a diagonal move can step both values in one
            // call.
            if (x > _adjustX + adj)
            {
                _adjustX = x;
                {
                    if (_valueX < MaximumXValue)
                    {
                        _valueX++;
                    }
                }
            }
            if (x < _adjustX - adj)
            {
                _adjustX = x;
                {
                    if (_valueX > MinimumXValue)
                    {
                        _valueX--;
                    }
                }
            }

            if (OnChange != null)
                OnChange(this);
        }

        public void BindableTouchUp(int x, int y)
        {
            BackgroundColor = _origBGColor;
            _adjusting = false;
            _adjustY = x;
            _adjustX = y;
        }

    }
}
