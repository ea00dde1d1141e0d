/*
 * A view that sets a servo's position by dragging across it. It starts from the servo's current
 * position on the first EZB and shows the value as Text. The platform renderer feeds touches
 * through the three Bindable methods. Down darkens the background and records the touch point.
 * Each Move that passes the threshold changes the value by one within the servo's minimum and
 * maximum, sends the value to the servo and raises OnValueChanged. Up restores the original color.
 * Text, BackgroundColor and ForeColor are bindable so that the renderer can copy them to the
 * native view.
 */
using TALBEREL;
using System;
using Xamarin.Forms;

namespace ARC.Forms.UC
{
    public class UCServoPositionSelector : View
    {

        public event OnValueChangedHandler OnValueChanged;
        public delegate void OnValueChangedHandler(object sender);    
        public string Name = String.Empty;

        /// <summary>
        /// True from a touch down until the next touch up; BindableTouchMove does nothing while it
        /// is false.
        /// </summary>
        private bool _adjusting = false;
        /// <summary>
        /// Holds the touch-down point or the last point where the value stepped; -1 until the first
        /// touch.
        /// </summary>
        private int _adjustY = -1;
        private int _adjustX = -1;
        /// <summary>
        /// Only the drag steps respect these bounds; init and the Value setter assign without
        /// clamping.
        /// </summary>
        private int _minimum = Servo.SERVO_MIN;
        private int _maximum = Servo.SERVO_MAX;
        private int _value = 1;
        /// <summary>
        /// When horizontal, dragging right raises the value and dragging left lowers it. When
        /// vertical, dragging up (smaller y) raises it.
        /// </summary>
        private UCForms.UCNumberSelector.DragDirectionEnum _dragDirection = UCForms.UCNumberSelector.DragDirectionEnum.Horizontal;
        private Servo.ServoPortEnum _servoPort = Servo.ServoPortEnum.NA;
        /// <summary>
        /// Kept so that touch down darkens relative to this color and touch up restores it, instead
        /// of the darkening adding up over repeated touches.
        /// </summary>
        private Color _origBGColor;
        private bool _disposed;

        public UCServoPositionSelector(string name, Config.Sub.InterfaceBuilderCfgObject cfg)
        {
            // The servo port comes from cfg.ServoPort2, and the colors are converted from the
            // config values with ColorHelper.FromRgba.
            init(name, cfg.ServoPort2.Port, ColorHelper.FromRgba(cfg.BGColor), ColorHelper.FromRgba(cfg.FGColor));
        }

        public UCServoPositionSelector(string name, Servo.ServoPortEnum servoPort, Color bgColor, Color fgColor)
        {
            init(name, servoPort, bgColor, fgColor);
        }

        private void init(string name, Servo.ServoPortEnum servoPort, Color bgColor, Color fgColor)
        {
            this.Name = name;
            // Always horizontal, whichever constructor is used.
            this._dragDirection = UCForms.UCNumberSelector.DragDirectionEnum.Horizontal;
            this._servoPort = servoPort;
            // Starts from the servo's current position, so TALBERELManager.EZBs must already hold at
            // least one entry when the control is built.
            this._value = TALBERELManager.EZBs[0].Servo.GetServoPosition(_servoPort);
            this._origBGColor = bgColor;
            this.BackgroundColor = bgColor;
            this.ForeColor = fgColor;
            this.Text = _value.ToString();
        }

        /// <summary>
        /// The setter updates only the displayed text; it does not move the servo or raise
        /// OnValueChanged.
        /// </summary>
        public int Value
        {
            get { return _value; }
            set
            {
                _value = value;
                this.Text = _value.ToString();
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_disposed == false)
                {
                    _disposed = true;
                }
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Defaults to TwoWay binding. The renderer watches for changes to this property's name and
        /// copies the color to the native text.
        /// </summary>
        public static readonly BindableProperty ForeColorProperty = BindableProperty.Create("ForeColor", typeof(Color), typeof(UCServoPositionSelector), Color.White, BindingMode.TwoWay);
        public Color ForeColor
        {
            get { return (Color)GetValue(ForeColorProperty); }
            set { SetValue(ForeColorProperty, value); }
        }

        /// <summary>
        /// Hides the BackgroundColor inherited from VisualElement under the same property name,
        /// "BackgroundColor", which is the name the renderer compares against.
        /// </summary>
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create("BackgroundColor", typeof(Color), typeof(UCServoPositionSelector), Color.Black, BindingMode.TwoWay);
        public Color BackgroundColor
        {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(UCServoPositionSelector), "n/a", BindingMode.TwoWay);
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public void BindableTouchDown(int x, int y)
        {         
            // Darkens by 0.1 luminosity from the saved original, so repeated touches don't darken
            // further.
            BackgroundColor = _origBGColor.AddLuminosity(-0.1);
            _adjusting = true;
            _adjustY = y;
            _adjustX = x;
        }

        public void BindableTouchMove(int x, int y)
        {
            if (_adjusting == false)
            { return; }

            // The pointer must move more than this many pixels past the anchor before the value
            // steps.
            int sensativity = 1;

            // One move event changes the value by at most one. For example, with _adjustX = 100, a
            // move to x = 101 does nothing, and a move to x = 102 adds one and moves the anchor to
            // 102. A jump to x = 150 still adds only one.
            if(_dragDirection == UCForms.UCNumberSelector.DragDirectionEnum.Vertical)
            {
                // dragging up
                if (y < _adjustY - sensativity)
                {
                    // The anchor moves only when a step happens, so several small moves add up
                    // until they pass the threshold.
                    _adjustY = y;

                    if (_value < _maximum)
                    {
                        _value++;
                        this.Text = _value.ToString();
                    }
                }

                // drag down
                if (y > _adjustY + sensativity)
                {
                    _adjustY = y;

                    if (_value > _minimum)
                    {
                        _value--;
                        this.Text = _value.ToString();
                    }
                }
            }
            else
            {
                // dragging right
                if (x > _adjustX + sensativity)
                {
                    _adjustX = x;

                    if (_value < _maximum)
                    {
                        _value++;
                        this.Text = _value.ToString();
                    }
                }

                //drag left
                if (x < _adjustX - sensativity)
                {
                    _adjustX = x;

                    if (_value > _minimum)
                    {
                        _value--;
                        this.Text = _value.ToString();
                    }
                }
            }

            // Sent on every move while adjusting, even when the value did not change or was held
            // at a bound.
            TALBERELManager.EZBs[0].Servo.SetServoPosition(_servoPort, _value);

            // Handlers receive only the sender and read Value to get the new position.
            if(OnValueChanged != null)
            {
                OnValueChanged(this);
            }
        }

        public void BindableTouchUp(int x, int y)
        {
            // Restores the color saved at construction and stops adjusting, so later moves are
            // ignored until the next touch down.
            this.BackgroundColor = _origBGColor;
            _adjusting = false;
        }
    }
}
