/*
 * A horizontal row with a bold label on the left and a UIButton that fills the rest of the width.
 * Both are exposed through read-only properties.
 */
using Xamarin.Forms;

namespace ARC.Forms.UIHelpers
{
    public class UILabelButtonRow : StackLayout
    {
        UILabel _lbl = null;
        UIButton _btn = null;

        public UILabelButtonRow(string labelTxt,string btnText, Xamarin.Forms.NamedSize size)
        {
            Orientation = Xamarin.Forms.StackOrientation.Horizontal;

            _lbl = new UILabel(labelTxt,size);
            _lbl.HorizontalOptions = Xamarin.Forms.LayoutOptions.Start;
            _lbl.VerticalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand;
            _lbl.FontAttributes = Xamarin.Forms.FontAttributes.Bold;
            // This sets the label to the Medium size no matter which size was passed to the
            // UILabel constructor above.
            _lbl.FontSize = Xamarin.Forms.Device.GetNamedSize(NamedSize.Medium, typeof(Xamarin.Forms.Label));

            Children.Add(_lbl);

            _btn = new UIButton(btnText);
            _btn.Text = btnText;
            // FillAndExpand lets the button take all width the label does not use.
            _btn.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;

            Children.Add(_btn);
        }

        public UIButton Button => _btn;
        public UILabel Label => _lbl;

    }
}
