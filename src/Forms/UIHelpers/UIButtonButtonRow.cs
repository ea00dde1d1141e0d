/*
 * A horizontal pair of UIButtons that replace the blue style with a transparent background and a
 * fixed hex text colour. The properties expose them for wiring.
 */
using Xamarin.Forms;

namespace ARC.Forms.UIHelpers
{
    public class UIButtonButtonRow : Xamarin.Forms.StackLayout
    {

        UIButton _button1 = null;
        UIButton _button2 = null;


        public UIButtonButtonRow(string text1, string text2)
        {
            Orientation = Xamarin.Forms.StackOrientation.Horizontal;

            _button1 = new UIButton(text1);
            // These assignments override the blue background and white text that the UIButton
            // constructor applied.
            _button1.BackgroundColor = Color.Transparent;
            _button1.TextColor = Color.FromHex("CE3991");
            _button1.HorizontalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand;
            _button1.VerticalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand;

            Children.Add(_button1);

            _button2 = new UIButton(text2);
            _button2.BackgroundColor = Color.Transparent;
            _button2.TextColor = Color.FromHex("CE3991");
            _button2.HorizontalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand;
            _button2.VerticalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand;


            Children.Add(_button2);
        }

        /// <summary>
        /// These properties return the instances built in the constructor. Replacing a button means
        /// editing the constructor.
        /// </summary>
        public UIButton Button1 => _button1;
        public UIButton Button2 => _button2;


    }
}
