/*
 * Xamarin.Forms view that holds an integer changed by dragging and shows it as text.
 * BindableTouchDown darkens the background and records the start point. Each BindableTouchMove
 * steps the value by one when the pointer has moved more than one unit past the last recorded
 * point. BindableTouchUp restores the original color. Every value change is rewritten into the
 * Text bindable property through the write-only setText, and OnChange fires after every move
 * during a drag, even when the value did not change.
 */
using TALBEREL;
using System;
using Xamarin.Forms;

namespace ARC.Forms.UC
{
    public class UCNumberSelector : View
    {

        public delegate void OnChangeHandler(UCNumberSelector sender);
        public event OnChangeHandler OnChange;
        bool _adjusting = false;
        bool _showSign = true;
        private Color _origBGColor;
        private bool _disposed = false;

        public string Name = "";
        public object Param = new object();

        /// <summary>
        /// Bounds default to the servo constants and are checked only while dragging; the
        /// constructor and the Value setter accept any number.
        /// </summary>
        public int MinimumValue = Servo.SERVO_MIN;
        public int MaximumValue = Servo.SERVO_MAX;

        private int _adjustY = -1;
        private int _adjustX = -1;
        private int _value = 1;
        /// <summary>
        /// The constructor fixes this to Horizontal, and in that mode moves are judged on the y
        /// coordinate.
        /// </summary>
        private ARC.UCForms.UCNumberSelector.DragDirectionEnum _dragDirection = ARC.UCForms.UCNumberSelector.DragDirectionEnum.Horizontal;

        public UCNumberSelector(string name, Color bgColor, Color fgColor, bool showSign, int startingValue)
        {
            this.Name = name;
            this._showSign = showSign;
            this._dragDirection = ARC.UCForms.UCNumberSelector.DragDirectionEnum.Horizontal;
            _value = startingValue;
            _origBGColor = bgColor;
            this.BackgroundColor = bgColor;
            this.ForeColor = fgColor;
            setText = _value;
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


        public int Value
        {
            get { return _value; }
            set
            {
                    _value = value;
                    setText = _value;
            }
        }

        /// <summary>
        /// Builds the text from _value rather than from the assigned value, so _value must be set
        /// first; only the sign check uses the assigned value. With showSign on, 5 gives "+5", -3
        /// gives "-3" and 0 gives "0".
        /// </summary>
        private int setText
        {
            set
            {
                string tmp = "";
                if (_showSign && value > 0)
                    tmp = tmp + "+";
                {
                    tmp = tmp + _value.ToString();
                }
                Text = tmp;
            }

        }

        /// <summary>
        /// These bindable properties use OneWayToSource, so a binding pushes the view's colors and
        /// text out to its source and does not read them in.
        /// </summary>
        public static readonly BindableProperty ForeColorProperty = BindableProperty.Create(
            "ForeColor", typeof(Color), typeof(UCNumberSelector), defaultValue: Color.White, defaultBindingMode: BindingMode.OneWayToSource);
        public Color ForeColor
        {
            get { return (Color)GetValue(ForeColorProperty); }
            set { SetValue(ForeColorProperty, value); }
        }
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(
            "BackgroundColor", typeof(Color), typeof(UCNumberSelector), defaultValue: Color.Black, defaultBindingMode: BindingMode.OneWayToSource);
        public Color BackgroundColor
        {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            "Text", typeof(string), typeof(UCNumberSelector), defaultValue: "n/a", defaultBindingMode: BindingMode.OneWayToSource);
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public void BindableTouchDown(int x, int y)
        {
            // Darkening is based on _origBGColor rather than on the current color, so repeated
            // presses never darken further.
            BackgroundColor = _origBGColor.AddLuminosity(-0.1);
            _adjusting = true;
            _adjustY = y;
            _adjustX = x;
        }

        public void BindableTouchMove(int x, int y)
        {
            if (!_adjusting)
                return;

            int adj = 1;
            if (_dragDirection == ARC.UCForms.UCNumberSelector.DragDirectionEnum.Horizontal)
            {
                // Upward movement (a smaller y) increments. However far the pointer jumps, one
                // move changes the value by only one step: from a recorded y of 100, a move to 95
                // satisfies 95 < 99, so the value rises by one and 95 becomes the new reference.
                if (y < _adjustY - adj)
                {
                    _adjustY = y;
                    {
                        if (_value < MaximumValue)
                        {
                            _value++;
                            setText = _value;
                        }
                    }
                }
                if (y > _adjustY + adj)
                {
                    _adjustY = y;
                    {
                        if (_value > MinimumValue)
                        {
                            _value--;
                            setText = _value;
                        }
                    }
                }
            }
            else
            {
                // Reached only when the direction is not Horizontal; then moving right increments
                // and moving left decrements.
                if (x > _adjustX + adj)
                {
                    _adjustX = x;
                    {
                        if (_value < MaximumValue)
                        {
                            _value++;
                            setText = _value;
                        }
                    }
                }
                if (x < _adjustX - adj)
                {
                    _adjustX = x;
                    {
                        if (_value > MinimumValue)
                        {
                            _value--;
                            setText = _value;
                        }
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
        }


    }
}
