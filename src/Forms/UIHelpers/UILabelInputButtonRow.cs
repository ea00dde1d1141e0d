/*
 * A horizontal row of a bold label, a text entry and a UIButton. Focusing the entry spins the
 * label as a visual cue. Text reads and writes the entry and never returns null.
 */
using Xamarin.Forms;

namespace ARC.Forms.UIHelpers
{
    public class UILabelInputButtonRow : Xamarin.Forms.StackLayout
    {
        UITextBox _textBox = null;
        UILabel _lbl = null;
        UIButton _btn = null;

        public UILabelInputButtonRow(string labelTxt, string defaultText,Xamarin.Forms.Keyboard keyboard,Xamarin.Forms.NamedSize size, string buttonText)
        {
            Orientation = Xamarin.Forms.StackOrientation.Horizontal;

            _lbl = new UILabel(labelTxt, size);
            _lbl.HorizontalOptions = Xamarin.Forms.LayoutOptions.Start;
            _lbl.VerticalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand;
            _lbl.FontAttributes = Xamarin.Forms.FontAttributes.Bold;
            _lbl.FontSize = Xamarin.Forms.Device.GetNamedSize(size, typeof(Xamarin.Forms.Label));     

            Children.Add(_lbl);

            _textBox = new UITextBox(defaultText);
            // The label text doubles as the placeholder, which the entry shows whenever it is
            // empty.
            _textBox.Placeholder = labelTxt;
            _textBox.Text = defaultText;
            _textBox.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
            _textBox.Keyboard = keyboard;
            // Only focus gain starts the animation. Losing focus does nothing.
            _textBox.Focused += _textBox_Focused;
            Children.Add(_textBox);

            _btn = new UIButton(buttonText);
            Children.Add(_btn);
        }
        /// <summary>
        /// RotateXTo adds a full turn to the current X rotation over 500 ms, so the label flips
        /// once and ends facing the same way.
        /// </summary>
        void _textBox_Focused(object sender, Xamarin.Forms.FocusEventArgs e)
        {
            if (e.IsFocused)
            {
                _lbl.RotateXTo(_lbl.RotationX + 360, 500);
            }
        }

        public UIButton Button => _btn;
        public UITextBox TextBox => _textBox;
        public UILabel Label => _lbl;

        /// <summary>
        /// The getter maps a null entry text to an empty string, so callers can use string methods
        /// without checking for null.
        /// </summary>
        public string Text
        {
            set
            {
                _textBox.Text = value;
            }
            get
            {
                if (_textBox.Text == null)
                    return string.Empty;

                return _textBox.Text;
            }
        }

    }
}
