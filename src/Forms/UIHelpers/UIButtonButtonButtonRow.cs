/*
 * A horizontal blue strip holding three UIButtons. The constructor builds them, and the read-only
 * properties expose them so callers can attach Clicked handlers.
 */
using Xamarin.Forms;

namespace ARC.Forms.UIHelpers
{
    public class UIButtonButtonButtonRow : Xamarin.Forms.StackLayout
    {

        UIButton _button1 = null;
        UIButton _button2 = null;
        UIButton _button3 = null;


        public UIButtonButtonButtonRow(string text1, string text2, string text3)
        {
            // The row uses the same blue as the buttons, so the strip looks like one continuous
            // bar.
            Orientation = Xamarin.Forms.StackOrientation.Horizontal;
            this.BackgroundColor = Constants.COLOR_BLUE;

            _button1 = new UIButton(text1);
            // With CenterAndExpand on all three buttons, the layout splits any spare width equally
            // among them and centers each button in its share.
            _button1.HorizontalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand;
            _button1.VerticalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand;
            _button1.TextColor = Xamarin.Forms.Color.White;
            _button1.BackgroundColor = Constants.COLOR_BLUE;

            Children.Add(_button1);

            _button2 = new UIButton(text2);
            _button2.HorizontalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand;
            _button2.VerticalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand;
            _button2.TextColor = Xamarin.Forms.Color.White;
            _button2.BackgroundColor = Constants.COLOR_BLUE;

            Children.Add(_button2);

            _button3 = new UIButton(text3);
            _button3.HorizontalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand;
            _button3.VerticalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand;
            _button3.TextColor = Xamarin.Forms.Color.White;
            _button3.BackgroundColor = Constants.COLOR_BLUE;

            Children.Add(_button3);
        }

        /// <summary>
        /// The buttons are created once in the constructor and these properties only return them.
        /// Text and handlers are changed through these references.
        /// </summary>
        public UIButton Button1 => _button1;
        public UIButton Button2 => _button2;
        public UIButton Button3 => _button3;


    }
}
