/*
 * A keypad of nine numbered buttons laid out three by three. A click records the button's number
 * in LastSelectedId, raises OnSelected with it and flashes the button.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ARC.Forms.UC
{
    public class UCNumberPad : StackLayout
    {
        /// <summary>
        /// Number of the last clicked button; the int constructor only seeds it and does not mark
        /// any button.
        /// </summary>
        public int LastSelectedId = 0;

        public delegate void OnSelectedHandler(int num);
        public event OnSelectedHandler OnSelected;

        public UCNumberPad()
        {
            init();
        }

        public UCNumberPad(int selectedId)
        {
            LastSelectedId = selectedId;
            init();
        }

        private void init()
        {
            // Builds three rows of three buttons numbered 0 to 8 in reading order; each button's
            // Name holds its number for the click handler to parse.
            int num = 0;
            for (int i = 0; i < 3; i++)
            {
                var sl = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center
                };
                this.Children.Add(sl);

                for (int j = 0; j < 3; j++)
                {
                    var btnTmp = new UIHelpers.UIButton(num.ToString()) { Name = num.ToString(), HorizontalOptions = LayoutOptions.Center, BorderColor = Constants.COLOR_BLUE, BackgroundColor = Constants.COLOR_SEPERATOR, BorderWidth = 1 };
                    btnTmp.Clicked += btnTmp_Clicked;
                    num++;
                    sl.Children.Add(btnTmp);
                }
            }
        }

        async void btnTmp_Clicked(object sender, EventArgs e)
        {
            var btn = (UIHelpers.UIButton)sender;
            btn.Opacity = 0.1;
            btn.Scale = 1.2;

            // Parses the Name set in init, so the value is always between 0 and 8.
            int id = Convert.ToInt16(btn.Name);
            LastSelectedId = id;

            // LastSelectedId is set before subscribers are told, so they can read it as well.
            if (OnSelected != null)
                OnSelected(id);

            await Task.WhenAll(btn.ScaleTo(1, 500), btn.FadeTo(1, 500));
        }
    }
}
