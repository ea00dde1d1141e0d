/*
 * A horizontal row with a bold label and a Switch. Each toggle fades the label to show the state
 * and spins it once. Checked reads and writes the switch.
 */
using Xamarin.Forms;

namespace ARC.Forms.UIHelpers
{
    public class UILabelSwitchRow : StackLayout
    {
        UILabel _lbl = null;
        Xamarin.Forms.Switch _switch = null;

        public UILabelSwitchRow(string labelTxt,bool defaultPosition,Xamarin.Forms.NamedSize size = Xamarin.Forms.NamedSize.Default)
        {
           

            Orientation = Xamarin.Forms.StackOrientation.Horizontal;

            _lbl = new UILabel(labelTxt,size);
            _lbl.HorizontalOptions = Xamarin.Forms.LayoutOptions.Start;
            _lbl.VerticalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand;
            _lbl.FontAttributes = FontAttributes.Bold;
            _lbl.FontSize = Xamarin.Forms.Device.GetNamedSize(size, typeof(Xamarin.Forms.Label));

            Children.Add(_lbl);

            _switch = new Xamarin.Forms.Switch();
            // The initial position is set before the Toggled handler is attached, so it triggers
            // no animation. The label therefore starts at full opacity even when defaultPosition
            // is false.
            _switch.IsToggled = defaultPosition;
            _switch.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
            _switch.Toggled += _switch_Toggled;
            Children.Add(_switch);
        }

        private void _switch_Toggled(object sender, ToggledEventArgs e)
        {
            updateEnabled();
        }

        /// <summary>
        /// Opacity becomes 1 when the switch is on and 0.40 when off, over 500 ms. A full X
        /// rotation runs alongside the fade.
        /// </summary>
        void updateEnabled()
        {
            if (_switch.IsToggled)
            {
                _lbl.FadeTo(1, 500);
            }
            else
            {
                _lbl.FadeTo(.40, 500);
            }

            _lbl.RotateXTo(_lbl.RotationX + 360, 500);
        }


        /// <summary>
        /// The setter only fires Toggled, and so the fade, when the value actually changes.
        /// </summary>
        public bool Checked
        {
            set
            {
                _switch.IsToggled = value;
            }
            get
            {
                return _switch.IsToggled;
            }
        }

        public Xamarin.Forms.Switch Switch=>_switch;

        public UILabel Label => _lbl;

    }
}
