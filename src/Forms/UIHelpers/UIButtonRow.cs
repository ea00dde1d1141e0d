/*
 * A full-width blue row holding one plain Xamarin Button, which is left-aligned and public. It is
 * not a UIButton, so Name sits on the row and the button has no Value.
 */
using Xamarin.Forms;

namespace ARC.Forms.UIHelpers
{
    public class UIButtonRow : Xamarin.Forms.StackLayout
    {

        public Xamarin.Forms.Button Button;
        public string Name = string.Empty;

        public UIButtonRow(string text)
        {
            this.BackgroundColor = Constants.COLOR_BLUE;
            this.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;

            Button = new Xamarin.Forms.Button();
            // Start keeps the button at its natural width on the left, while the row itself fills
            // the available width.
            Button.HorizontalOptions = Xamarin.Forms.LayoutOptions.Start;
            Button.TextColor = Xamarin.Forms.Color.White;
            Button.BackgroundColor = Constants.COLOR_BLUE;
            Button.Text = text;

            Children.Add(Button);
        }



    }
}
