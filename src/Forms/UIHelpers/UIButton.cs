/*
 * A Button with the shared blue background, white text, no border and square corners. Name and
 * Value are free slots callers can use to tag it.
 */
using Xamarin.Forms;

namespace ARC.Forms.UIHelpers
{
    public class UIButton : Xamarin.Forms.Button
    {
        public object Value = null;
        public string Name = string.Empty;


        public UIButton(string text)
        {
            BackgroundColor = Constants.COLOR_BLUE;
            TextColor = Color.White;
            Text = text;
            BorderWidth = 0;
            CornerRadius = 0;
        }
    }
}
