/*
 * A Label with white text on a fixed hex background. The NamedSize argument is turned into a
 * concrete font size.
 */
using Xamarin.Forms;

namespace ARC.Forms.UIHelpers
{
    public class UILabel:Xamarin.Forms.Label
    {

        public UILabel(string txt,NamedSize size = NamedSize.Default)
        {
            this.Text = txt;
            this.TextColor = Color.White;
            this.BackgroundColor = Color.FromHex("442E5F");
            // GetNamedSize resolves the named size to the platform's point size for a Label.
            this.FontSize = Xamarin.Forms.Device.GetNamedSize(size, typeof(Xamarin.Forms.Label));
        }

    }
}
