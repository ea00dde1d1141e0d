/*
 * A cross-shaped direction pad built from five buttons: forward on top; left, stop and right in a
 * middle row; reverse at the bottom. Each click sends one movement command and flashes the button.
 * Commands are sent only on click, so nothing is sent when a button is released.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ARC.Forms.UC
{
    public class UCJoystickWithButtons : StackLayout
    {
        UIHelpers.UIButton btnForward = null;
        UIHelpers.UIButton btnRight = null;
        UIHelpers.UIButton btnLeft = null;
        UIHelpers.UIButton btnStop = null;
        UIHelpers.UIButton btnReverse = null;

        public UCJoystickWithButtons()
        {
            btnForward = new UIHelpers.UIButton("^") { HorizontalOptions = LayoutOptions.Center, BorderColor = Constants.COLOR_BLUE, BackgroundColor = Constants.COLOR_SEPERATOR, BorderWidth = 1 };
            // Each handler flashes the pressed button by dropping its opacity and enlarging it. It
            // then sends one movement command and animates scale and opacity back over 500 ms in
            // parallel. The command goes out before the animation is awaited, so movement does not
            // wait for it.
            btnForward.Clicked += async (object sender, EventArgs e) =>
            {
                var btn = (UIHelpers.UIButton)sender;
                btn.Opacity = 0.1;
                // Forward enlarges to 1.2, where the other four buttons use 1.1.
                btn.Scale = 1.2;

                TALBERELManager.MovementManager.GoForward();

                await Task.WhenAll(btn.ScaleTo(1, 500), btn.FadeTo(1, 500));
            };
            this.Children.Add(btnForward);

            // The middle row is centred so that left, stop and right line up under the forward
            // button.
            StackLayout stackBottom = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center
            };
            this.Children.Add(stackBottom);

            btnLeft = new UIHelpers.UIButton("<") { HorizontalOptions = LayoutOptions.Center, BorderColor = Constants.COLOR_BLUE, BackgroundColor = Constants.COLOR_SEPERATOR, BorderWidth = 1 };
            btnLeft.Clicked += async (object sender, EventArgs e) =>
            {
                var btn = (UIHelpers.UIButton)sender;
                btn.Opacity = 0.1;
                btn.Scale = 1.1;

                TALBERELManager.MovementManager.GoLeft();

                await Task.WhenAll(btn.ScaleTo(1, 500), btn.FadeTo(1, 500));
            };
            stackBottom.Children.Add(btnLeft);

            btnStop = new UIHelpers.UIButton("[]") { HorizontalOptions = LayoutOptions.Center, BorderColor = Constants.COLOR_BLUE, BackgroundColor = Constants.COLOR_SEPERATOR, BorderWidth = 1 };
            btnStop.Clicked += async (object sender, EventArgs e) =>
            {
                var btn = (UIHelpers.UIButton)sender;
                btn.Opacity = 0.1;
                btn.Scale = 1.1;

                // The only button that sends GoStop; the other buttons start a movement and leave
                // it running until another command is sent.
                TALBERELManager.MovementManager.GoStop();

                await Task.WhenAll(btn.ScaleTo(1, 500), btn.FadeTo(1, 500));
            };
            stackBottom.Children.Add(btnStop);

            btnRight = new UIHelpers.UIButton(">") { HorizontalOptions = LayoutOptions.Center, BorderColor = Constants.COLOR_BLUE, BackgroundColor = Constants.COLOR_SEPERATOR, BorderWidth = 1 };
            btnRight.Clicked += async (object sender, EventArgs e) =>
            {
                var btn = (UIHelpers.UIButton)sender;
                btn.Opacity = 0.1;
                btn.Scale = 1.1;

                TALBERELManager.MovementManager.GoRight();

                await Task.WhenAll(btn.ScaleTo(1, 500), btn.FadeTo(1, 500));
            };
            stackBottom.Children.Add(btnRight);

            btnReverse = new UIHelpers.UIButton("v") { HorizontalOptions = LayoutOptions.Center, BorderColor = Constants.COLOR_BLUE, BackgroundColor = Constants.COLOR_SEPERATOR, BorderWidth = 1 };
            btnReverse.Clicked += async (object sender, EventArgs e) =>
            {
                var btn = (UIHelpers.UIButton)sender;
                btn.Opacity = 0.1;
                btn.Scale = 1.1;

                TALBERELManager.MovementManager.GoReverse();

                await Task.WhenAll(btn.ScaleTo(1, 500), btn.FadeTo(1, 500));
            };
            // Added to the outer stack after the middle row, which places reverse at the bottom.
            this.Children.Add(btnReverse);
        }
    }
}
