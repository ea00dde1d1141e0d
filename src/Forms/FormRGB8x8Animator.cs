/*
 * Shows a control page for one 8x8 RGB animator configuration and routes script commands to the
 * same device. Each configured action gets a button, sorted by title, that carries the action's
 * GUID and runs it, while Stop halts the animator. Animators live in a static list shared by every
 * page and by SendCommand. Each is found by its configuration title and created on first use
 * against the first EZ-B with the configured I2C address, so the page and scripts drive one
 * instance per title. ClearRGBAnimatorList disposes the animators and empties that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;

namespace ARC.Forms
{
    public partial class FormRGB8x8Animator : FormMaster
    {
        private ARC.Config.ConfigurationFormV2 _cf;

        /// <summary>
        /// Shared cache of animators, one per configuration title. getRGBAnimator fills it and
        /// ClearRGBAnimatorList empties it, and it outlives any single page.
        /// </summary>
        private static volatile List<TALBEREL.RGB8x8Animator> _rgbAnimators = new List<TALBEREL.RGB8x8Animator>();

        public FormRGB8x8Animator(ARC.Config.ConfigurationFormV2 cf)
        {
            _cf = cf;

            var myLabel = new UIHelpers.UILabel(_cf.Title, NamedSize.Large);
            myLabel.FontAttributes = FontAttributes.Bold;
            myLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
            mainLayout.Children.Add(myLabel);

            var btnLocal = new UIHelpers.UIButton("Back");
            btnLocal.HorizontalOptions = LayoutOptions.Start;
            btnLocal.Clicked += btnBack_Clicked;
            mainLayout.Children.Add(btnLocal);

            StackLayout slCommand = new StackLayout();
            slCommand.HorizontalOptions = LayoutOptions.FillAndExpand;
            slCommand.VerticalOptions = LayoutOptions.FillAndExpand;
            slCommand.Orientation = StackOrientation.Horizontal;

            // The joystick control sits beside the scrollable action buttons in the same
            // horizontal row.
            slCommand.Children.Add(new UC.UCJoystickWithButtons());

            WrapLayout bl = new WrapLayout();

            var bt = new UIHelpers.UIButton("Stop •");
            bt.BackgroundColor = Color.White;
            bt.TextColor = Color.Red;
            bt.Clicked += btnStop_Clicked;
            bl.Children.Add(bt);

            // Sorting by title only orders the buttons. Each button's Name holds the action GUID,
            // which bt_Clicked uses to look the action up.
            foreach (TALBEREL.Classes.RGB8x8AnimatorAction rgba in _cf.RGB8x8Animator.RGB8x8AnimatorConfig.Actions.OrderBy(m => m.Title))
            {
                bt = new UIHelpers.UIButton(rgba.Title + " •");
                bt.BackgroundColor = Color.White;
                bt.TextColor = Constants.COLOR_BLUE;
                bt.Name = rgba.GUID;
                bt.Clicked += bt_Clicked;
                bl.Children.Add(bt);
            }
            ScrollView s = new ScrollView();
            s.Content = bl;

            slCommand.Children.Add(s);

            mainLayout.Children.Add(slCommand);

            this.Content = mainLayout;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        void btnStop_Clicked(object sender, EventArgs e)
        {
            // Fetches the animator for this title, or creates it, so Stop works even before any
            // action has run.
            TALBEREL.RGB8x8Animator rgb = getRGBAnimator(_cf);
            rgb.Stop();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        void bt_Clicked(object sender, EventArgs e)
        {
            UIHelpers.UIButton b = (UIHelpers.UIButton)sender;

            // The GUID stored in the button's Name picks the action out of the configuration.
            TALBEREL.RGB8x8Animator rgb = FormRGB8x8Animator.getRGBAnimator(this._cf);
            rgb.ExecAction(this._cf.RGB8x8Animator.RGB8x8AnimatorConfig.GetActionByGUID(b.Name));
        }


        void btnBack_Clicked(object sender, EventArgs e)
        {
            this.Navigation.PopAsync();
        }

        public static void ClearRGBAnimatorList()
        {
            // Disposes every cached animator and then empties the list, so the next getRGBAnimator
            // call for any title builds a fresh one.
            foreach (TALBEREL.RGB8x8Animator rgb in _rgbAnimators)
            {
                rgb.Dispose();
            }
            _rgbAnimators.Clear();
        }

        private static TALBEREL.RGB8x8Animator getRGBAnimator(ARC.Config.ConfigurationFormV2 cf)
        {
            foreach (var rgb in _rgbAnimators)
            {
                // Names are matched against the configuration title, ignoring case under the
                // current culture, so the titles "Eyes" and "EYES" share one animator.
                if (rgb.Name.Equals(cf.Title, StringComparison.CurrentCultureIgnoreCase))
                {
                    return rgb;
                }
            }
            // create a new RGB8x8Animator

            TALBEREL.RGB8x8Animator newRGB = new TALBEREL.RGB8x8Animator(TALBERELManager.EZBs[0], cf.Title);
            // The I2C address is stored in the configuration as a string and converted before it
            // is assigned.
            newRGB.I2CAddress = Common.GetValueFromHexString(cf.RGB8x8Animator.I2CAddress);

            // Cached so that later calls with the same title reuse this instance instead of
            // creating another.
            _rgbAnimators.Add(newRGB);

            return newRGB;
        }

        /// <summary>
        /// Runs one script command against the animator for cf's title, matching the command name
        /// against Scripting.ControlCommands without regard to case. Each drawing command checks
        /// for its exact argument count. A wrong count, an unknown command, or any exception from
        /// parsing or from the device is caught at the end and only logged, so the caller gets no
        /// exception.
        /// </summary>
        public static void SendCommand(ARC.Config.ConfigurationFormV2 cf, string windowCommand, params string[] values)
        {
            try
            {
                // The animator is resolved before the command is checked, so even an unsupported
                // command creates and caches an animator for this title.
                TALBEREL.RGB8x8Animator rgb = getRGBAnimator(cf);

                if (windowCommand.Equals(Scripting.ControlCommands.CanvasClear, StringComparison.CurrentCultureIgnoreCase))
                {
                    // No arguments clears with the default call, and three flags clear to that
                    // colour; for example ("true","false","false") passes red only. One, two or
                    // four arguments reach the throw below and are logged as "Expected 3
                    // parameters".
                    if (values.Length == 0)
                    {
                        rgb.RGB8x8.CanvasClear();
                    }
                    else if (values.Length == 3)
                    {
                        // A channel is on only when GetTrueOrFalse reports True; every other
                        // result, including an unrecognised value, leaves it off.
                        Boolean red = Scripting.EZScript.Helper.GetTrueOrFalse(values[0]) == Scripting.EZScript.Helper.TrueFalseEnum.True;
                        Boolean green = Scripting.EZScript.Helper.GetTrueOrFalse(values[1]) == Scripting.EZScript.Helper.TrueFalseEnum.True;
                        Boolean blue = Scripting.EZScript.Helper.GetTrueOrFalse(values[2]) == Scripting.EZScript.Helper.TrueFalseEnum.True;
                        rgb.RGB8x8.CanvasClear(red, green, blue);
                    }
                    else
                    {
                        throw new Exception(string.Format("Expected 3 parameters and you passed {0}", values.Length));
                    }
                }
                else if (windowCommand.Equals(Scripting.ControlCommands.CanvasDrawPixel, StringComparison.CurrentCultureIgnoreCase))
                {
                    /*
                    parameters:
                    x,y,red,green,blue
                     */
                    if (values.Length == 5)
                    {
                        // For ("2","3","false","true","false") this sets the pixel at x=2, y=3
                        // with green on and red and blue off; both coordinates are converted
                        // through GetByte.
                        byte x = Scripting.EZScript.Helper.GetByte(values[0]);
                        byte y = Scripting.EZScript.Helper.GetByte(values[1]);
                        Boolean red = Scripting.EZScript.Helper.GetTrueOrFalse(values[2]) == Scripting.EZScript.Helper.TrueFalseEnum.True;
                        Boolean green = Scripting.EZScript.Helper.GetTrueOrFalse(values[3]) == Scripting.EZScript.Helper.TrueFalseEnum.True;
                        Boolean blue = Scripting.EZScript.Helper.GetTrueOrFalse(values[4]) == Scripting.EZScript.Helper.TrueFalseEnum.True;
                        rgb.RGB8x8.CanvasSetPixel(x, y, red, green, blue);
                    }
                    else
                    {
                        throw new Exception(string.Format("Expected 5 parameters and you passed {0}", values.Length));
                    }
                }
                else if (windowCommand.Equals(Scripting.ControlCommands.CanvasDrawLine, StringComparison.CurrentCultureIgnoreCase))
                {
                    if (values.Length == 7)
                    {
                        // The argument order is x0, y0, x1, y1, then red, green, blue, the same
                        // seven values the rectangle command below takes.
                        byte x0 = Scripting.EZScript.Helper.GetByte(values[0]);
                        byte y0 = Scripting.EZScript.Helper.GetByte(values[1]);
                        byte x1 = Scripting.EZScript.Helper.GetByte(values[2]);
                        byte y1 = Scripting.EZScript.Helper.GetByte(values[3]);
                        Boolean red = Scripting.EZScript.Helper.GetTrueOrFalse(values[4]) == Scripting.EZScript.Helper.TrueFalseEnum.True;
                        Boolean green = Scripting.EZScript.Helper.GetTrueOrFalse(values[5]) == Scripting.EZScript.Helper.TrueFalseEnum.True;
                        Boolean blue = Scripting.EZScript.Helper.GetTrueOrFalse(values[6]) == Scripting.EZScript.Helper.TrueFalseEnum.True;
                        rgb.RGB8x8.CanvasLine(x0, y0, x1, y1, red, green, blue);
                    }
                    else
                    {
                        throw new Exception(string.Format("Expected 7 parameters and you passed {0}", values.Length));
                    }
                }
                else if (windowCommand.Equals(Scripting.ControlCommands.CanvasDrawRectangle, StringComparison.CurrentCultureIgnoreCase))
                {
                    if (values.Length == 7)
                    {
                        byte x0 = Scripting.EZScript.Helper.GetByte(values[0]);
                        byte y0 = Scripting.EZScript.Helper.GetByte(values[1]);
                        byte x1 = Scripting.EZScript.Helper.GetByte(values[2]);
                        byte y1 = Scripting.EZScript.Helper.GetByte(values[3]);
                        Boolean red = Scripting.EZScript.Helper.GetTrueOrFalse(values[4]) == Scripting.EZScript.Helper.TrueFalseEnum.True;
                        Boolean green = Scripting.EZScript.Helper.GetTrueOrFalse(values[5]) == Scripting.EZScript.Helper.TrueFalseEnum.True;
                        Boolean blue = Scripting.EZScript.Helper.GetTrueOrFalse(values[6]) == Scripting.EZScript.Helper.TrueFalseEnum.True;
                        rgb.RGB8x8.CanvasRectangle(x0, y0, x1, y1, red, green, blue);
                    }
                    else
                    {
                        throw new Exception(string.Format("Expected 7 parameters and you passed {0}", values.Length));
                    }
                }
                else if (windowCommand.Equals(Scripting.ControlCommands.CanvasUpdate, StringComparison.CurrentCultureIgnoreCase))
                {
                    // Any arguments are ignored here, and the same holds for AutoPositionStop.
                    rgb.RGB8x8.CanvasUpdate();
                }
                else if (windowCommand.Equals(Scripting.ControlCommands.AutoPositionStop, StringComparison.CurrentCultureIgnoreCase))
                {
                    rgb.Stop();
                }
                else if (windowCommand.Equals(Scripting.ControlCommands.AutoPositionAction, StringComparison.CurrentCultureIgnoreCase))
                {
                    // Exactly one argument, the action title. The action is looked up by title,
                    // not by the GUID the page's buttons use.
                    if (values.Length != 1)
                    {
                        throw new Exception("AutoPositionAction command requires the Action name as a parameter");
                    }
                    string actionName = values[0];
                    rgb.ExecAction(cf.RGB8x8Animator.RGB8x8AnimatorConfig.GetActionByTitle(actionName));
                }
                else
                {
                    throw new Exception("Unsupported command: " + windowCommand);
                }
            }
            catch (Exception ex)
            {
                TALBERELManager.Log("RGB8x8 AutoPosition Control Error: {0}", ex.Message);
            }
        }

      
    }
}
