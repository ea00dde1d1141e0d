/*
 * Styles a small button with white text, a silver border and the given background colour, and
 * keeps the name and block type passed in for code that handles it.
 */
using Xamarin.Forms;

namespace ARC.Forms.RoboScratch.UC
{
    public class UCElementButton : Button
    {
        public string Name;
        public FormRoboScratch.ControlTypeEnum ControlType;

        public UCElementButton(string name, Color bgColor, FormRoboScratch.ControlTypeEnum controlType)
        {
            this.Name = name;
            this.BackgroundColor = bgColor;
            this.BorderColor = Color.Silver;
            this.CornerRadius = 3;
            this.Text = name;
            this.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button));
            this.TextColor = Color.White;
            this.ControlType = controlType;
        }
    }
}
