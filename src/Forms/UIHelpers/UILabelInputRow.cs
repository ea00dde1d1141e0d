/*
 * A horizontal row of a bold, transparent-background label and a text entry that fills the
 * remaining width. Focusing the entry spins the label. Text wraps the entry and never returns
 * null.
 */
using Xamarin.Forms;

namespace ARC.Forms.UIHelpers
{
    public class UILabelInputRow : Xamarin.Forms.StackLayout
    {
        UITextBox _textBox = null;
        UILabel _lbl = null;

        public UILabelInputRow(string labelTxt, string defaultText,Xamarin.Forms.Keyboard keyboard,Xamarin.Forms.NamedSize size = Xamarin.Forms.NamedSize.Default)
        {
            Orientation = Xamarin.Forms.StackOrientation.Horizontal;

            _lbl = new UILabel(labelTxt,size);
            // This replaces the fixed background that UILabel sets, so the label blends with
            // whatever is behind the row.
            _lbl.BackgroundColor = Xamarin.Forms.Color.Transparent;
            _lbl.HorizontalOptions = Xamarin.Forms.LayoutOptions.Start;
            _lbl.VerticalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand;
            _lbl.FontAttributes = Xamarin.Forms.FontAttributes.Bold;
            _lbl.FontSize = Xamarin.Forms.Device.GetNamedSize(size, typeof(Xamarin.Forms.Label));

            Children.Add(_lbl);

            _textBox = new UITextBox(defaultText);
            // The label text is reused as the placeholder for when the entry is empty.
            _textBox.Placeholder = labelTxt;
            _textBox.Text = defaultText;
            _textBox.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
            _textBox.Keyboard = keyboard;
            _textBox.Focused += _textBox_Focused;
            Children.Add(_textBox);


        }

        /// <summary>
        /// When the entry gains focus, the label turns a full 360 degrees on X over 500 ms and ends
        /// where it started.
        /// </summary>
        void _textBox_Focused(object sender, Xamarin.Forms.FocusEventArgs e)
        {
            if (e.IsFocused)
            {
                _lbl.RotateXTo(_lbl.RotationX + 360, 500);
            }
        }

        public UITextBox TextBox =>_textBox;
        public UILabel Label => _lbl;

        /// <summary>
        /// Writes go straight to the entry. Reads give an empty string instead of null.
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
