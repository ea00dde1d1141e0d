/*
 * Builds a home screen of six image tiles in a white grid of three columns and two rows. Each tile
 * either pushes another page onto the navigation stack or, for the back tile, pops this one. The
 * top-left tile shows the current project's title image loaded from a file and opens the control
 * list, while the other tiles use embedded image resources. The remote-control tile goes through
 * showApp, which reads the project's mobile default from FormMainMenu's shared app configuration
 * and opens either the desktop page or the activity page that name resolves to, with an alert if
 * that fails.
 */
using System;
using System.Threading.Tasks;
using ARC.Config;
using ARC.Forms.UIHelpers;
using Xamarin.Forms;
using System.Reflection;

namespace ARC.Forms
{
    public class FormHomeMenu : FormMaster
    {
        #region Constructors.

        public FormHomeMenu()
        {
            Grid g = new Grid();
            g.VerticalOptions = LayoutOptions.FillAndExpand;
            g.HorizontalOptions = LayoutOptions.FillAndExpand;
            g.BackgroundColor = Color.White;

            // Add ImageButton and set image source
            ImageButton imgBtn = new ImageButton();
            // The image path comes from ProjectStorageManager for FormMainMenu._FileId, so the
            // tile shows the picture for whichever project id is current when this page is built.
            imgBtn.Source = ImageSource.FromFile(ProjectStorageManager.GetTitleAsFilePath(FormMainMenu._FileId));
            imgBtn.Aspect = Aspect.Fill;
            imgBtn.VerticalOptions = LayoutOptions.Fill;
            imgBtn.HorizontalOptions = LayoutOptions.Fill;
            imgBtn.Clicked += async (object o, EventArgs e) =>
            {
                await Navigation.PushAsync(new FormControlList());
            };

            // Arguments are column then row, so this tile sits at column 0, row 0.
            g.Children.Add(imgBtn, 0, 0);

            // With a null assembly, Xamarin.Forms looks the resource name up in the calling
            // assembly.
            ImageButton imgBtn1 = new ImageButton() { Source = ImageSource.FromResource("ARC.homeBtnConnect.jpg", (Assembly)null), Aspect = Aspect.Fill, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill };
            imgBtn1.Clicked += async (object o, EventArgs e) =>
            {
                await Navigation.PushAsync(new FormConnection());
            };
            g.Children.Add(imgBtn1
                , 1, 0);

            ImageButton imgBtn2 = new ImageButton()
            {
                Source = ImageSource.FromResource("ARC.homeBtnRemoteControl.jpg", (Assembly)null),
                Aspect = Aspect.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            imgBtn2.Clicked += async (object o, EventArgs e) =>
            {
                // Awaited so the page push inside showApp finishes first; showApp catches its own
                // lookup and navigation failures, so none reach this handler.
                await showApp();
            };
            g.Children.Add(imgBtn2, 2, 0);

            ImageButton imgBtn3 = new ImageButton()
            {
                Source = ImageSource.FromResource("ARC.homeBtnBack.jpg", (Assembly)null),
                Aspect = Aspect.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            imgBtn3.Clicked += async (object o, EventArgs e) =>
            {
                await Navigation.PopAsync();
            };
            g.Children.Add(imgBtn3, 0, 1);


            ImageButton imgBtn4 = new ImageButton()
            {
                Source = ImageSource.FromResource("ARC.homeBtnRoboScratch.jpg", (Assembly)null),
                Aspect = Aspect.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            imgBtn4.Clicked += async (object o, EventArgs e) =>
            {
                await Navigation.PushAsync(new ARC.Forms.RoboScratch.FormRoboScratch());
            };
            g.Children.Add(imgBtn4, 1, 1);

            ImageButton imgBtn5 = new ImageButton()
            {
                Source = ImageSource.FromResource("ARC.homeBtnBlockly.jpg", (Assembly)null),
                Aspect = Aspect.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            imgBtn5.Clicked += async (object o, EventArgs e) =>
            {
                await Navigation.PushAsync(new ARC.Forms.Blockly.FormBlockly());
            };
            g.Children.Add(imgBtn5, 2, 1);

            Content = g;
        }

        #endregion

        #region Private methods.

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Does nothing when no app configuration is loaded, so the tile is inert until
        /// FormMainMenu has one.
        /// </summary>
        private async Task showApp()
        {
            if (FormMainMenu._APP_CONFIG == null)
                return;

            try
            {
                //Try to show the default project.
                if (FormMainMenu._APP_CONFIG.ValraTia.DefaultControlMobile.Equals("desktop", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The comparison ignores case, so a setting of "Desktop" or "DESKTOP" opens
                    // FormDesktop, and the return skips the form lookup below.
                    await Navigation.PushAsync(new FormDesktop());

                    return;
                }

                //Try to show the default activity.
                var cf = FormMainMenu.GetConfigurationFormByName(FormMainMenu._APP_CONFIG.ValraTia.DefaultControlMobile);
                // Any other value is resolved as a configuration form name and then turned into
                // its activity page, the same two steps FormControlList uses for its buttons.
                var cfPage = FormMainMenu.GetActivityPage(cf);

                await Navigation.PushAsync(cfPage);
            }
            catch
            {
                // Reached on any exception in the try block, including a null
                // DefaultControlMobile, because calling Equals on null throws. The alert is posted
                // to the main thread and nothing is pushed. A null name concatenates as empty
                // text, so building the message does not throw again.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Missing Default Interface",
                 "This project specifies a default interface that was not found (" + FormMainMenu._APP_CONFIG.ValraTia.DefaultControlMobile + ")",
                 "Ok");
                });
                return;
            }
        }

        #endregion
    }
}
