/*
 * A full-width row with a bold label and a Slider that fills the remaining width. The slider is
 * exposed for callers to set its range and listen for changes.
 */
using Xamarin.Forms;

namespace ARC.Forms.UIHelpers
{
    public class UILabelSliderRow : StackLayout
    {
        UILabel _lbl = null;
        Slider _slider = null;

        public UILabelSliderRow(string labelTxt, Xamarin.Forms.NamedSize size = Xamarin.Forms.NamedSize.Default)
        {
            Orientation = Xamarin.Forms.StackOrientation.Horizontal;
            this.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
            this.VerticalOptions = Xamarin.Forms.LayoutOptions.Start;

            _lbl = new UILabel(labelTxt, size);
            _lbl.HorizontalOptions = Xamarin.Forms.LayoutOptions.Start;
            _lbl.VerticalOptions = Xamarin.Forms.LayoutOptions.Center;
            _lbl.FontAttributes = Xamarin.Forms.FontAttributes.Bold;
            _lbl.FontSize = Xamarin.Forms.Device.GetNamedSize(size, typeof(Xamarin.Forms.Label));

            Children.Add(_lbl);
            

            // The slider keeps Xamarin's default range of 0 to 1 until a caller changes Minimum or
            // Maximum.
            _slider = new Slider();
            _slider.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
            _slider.BackgroundColor =Color.Black;

            Children.Add(_slider);
        }

       

        /// <summary>
        /// The raw Slider is returned, so callers subscribe to ValueChanged directly.
        /// </summary>
        public Slider Slider => _slider;
        public UILabel Label => _lbl;

    }
}
