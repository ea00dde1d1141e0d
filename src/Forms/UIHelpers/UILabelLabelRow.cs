/*
 * A horizontal pair of labels: a bold title and a value, both using the same NamedSize. Callers
 * update the value through LabelValue.
 */
using Xamarin.Forms;

namespace ARC.Forms.UIHelpers
{
    public class UILabelLabelRow : StackLayout
    {
        UILabel _lblValue = null;
        UILabel _lblTitle = null;

        public UILabelLabelRow(string labelTxt, string defaultText, Xamarin.Forms.NamedSize size = Xamarin.Forms.NamedSize.Default)
        {
            Orientation = Xamarin.Forms.StackOrientation.Horizontal;
            

            _lblTitle = new UILabel(labelTxt, size);
            _lblTitle.HorizontalOptions = Xamarin.Forms.LayoutOptions.Start;
            // The title is vertically centered and stays at its natural width on the left.
            _lblTitle.VerticalOptions = Xamarin.Forms.LayoutOptions.Center;
            _lblTitle.FontAttributes = Xamarin.Forms.FontAttributes.Bold;
            _lblTitle.FontSize = Xamarin.Forms.Device.GetNamedSize(size, typeof(Xamarin.Forms.Label));

            Children.Add(_lblTitle);

            _lblValue = new UILabel(defaultText,size);
            // Fill, without Expand, lets the value label take the width it is given but claim no
            // extra space.
            _lblValue.HorizontalOptions = Xamarin.Forms.LayoutOptions.Fill;
            _lblValue.FontSize = Xamarin.Forms.Device.GetNamedSize(size, typeof(Xamarin.Forms.Label));
            Children.Add(_lblValue);
        }

        /// <summary>
        /// Change the displayed value through this label's Text.
        /// </summary>
        public UILabel LabelValue => _lblValue;

        public UILabel LabelTitle => _lblTitle;

    }
}
