/*
 * An Entry with white text on a black background, starting with the given text.
 */
using Xamarin.Forms;

namespace ARC.Forms.UIHelpers
{
    public class UITextBox:Xamarin.Forms.Entry
    {
        public UITextBox(string txt)
        {
            this.Text = txt;
            this.TextColor = Color.White;
            this.BackgroundColor = Color.Black;
        }
    }
}
