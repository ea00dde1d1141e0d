/*
 * A full-width row with a bold, transparent-background label and a UIPicker that fills the rest.
 * The picker is exposed so callers can add items and read the selection.
 */
using Xamarin.Forms;

namespace ARC.Forms.UIHelpers
{
    public class UILabelPickerRow : StackLayout
    {
        UILabel _lbl = null;
        UIPicker _picker = null;

        public UILabelPickerRow(string labelTxt, Xamarin.Forms.NamedSize size = Xamarin.Forms.NamedSize.Default)
        {
            Orientation = Xamarin.Forms.StackOrientation.Horizontal;
            this.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
            // Start keeps the row at its natural height instead of stretching it vertically.
            this.VerticalOptions = Xamarin.Forms.LayoutOptions.Start;


            _lbl = new UILabel(labelTxt,size);
            _lbl.HorizontalOptions = Xamarin.Forms.LayoutOptions.Start;
            _lbl.VerticalOptions = Xamarin.Forms.LayoutOptions.Center;
            _lbl.FontAttributes = Xamarin.Forms.FontAttributes.Bold;
            // This overrides UILabel's fixed background colour.
            _lbl.BackgroundColor = Xamarin.Forms.Color.Transparent;
            _lbl.FontSize = Xamarin.Forms.Device.GetNamedSize(size, typeof(Xamarin.Forms.Label));

            Children.Add(_lbl);

            // Built with the parameterless constructor, so item text is never truncated.
            _picker = new UIPicker();
            _picker.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
            _picker.BackgroundColor = Xamarin.Forms.Color.Black;
            _picker.TextColor = Xamarin.Forms.Color.White;

            Children.Add(_picker);
        }

        public UIPicker Picker => _picker;

        public UILabel Label => _lbl;

    }
}
