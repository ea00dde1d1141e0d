/*
 * A BoxView that raises its own Clicked event, with itself as sender, whenever it is tapped. The
 * tap recognizer added in the constructor calls tapped().
 */
using Xamarin.Forms;

namespace ARC.Forms.UIHelpers
{
    public  class UIBoxView : BoxView
    {
        public string Name = string.Empty;

        public delegate void ClickedHandler(UIBoxView sender);
        public event ClickedHandler Clicked;

        public UIBoxView()
        {
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => { tapped(); }) });
        }

        void tapped()
        {
            Clicked?.Invoke(this);
        }


    }
}
