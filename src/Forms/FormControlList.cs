using System;
using System.Linq;
using ARC.Config;
using ARC.Forms.UIHelpers;
using Xamarin.Forms;

namespace ARC.Forms
{
    /// <summary>
    /// Lists the project's control interfaces as buttons, with a fixed Desktop entry first, and
    /// opens the one tapped.
    /// </summary>
    public class FormControlList : FormMaster
    {
        #region Constructors.

        public FormControlList()
        {
            // Create Top Title Label.
            var lblTitle = new UILabel("Control List", NamedSize.Medium);
            lblTitle.FontAttributes = FontAttributes.Bold;
            lblTitle.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            lblTitle.HorizontalOptions = LayoutOptions.CenterAndExpand;
            lblTitle.BackgroundColor = Color.Transparent;
            lblTitle.TextColor = Color.Black;
            mainLayout.Children.Add(lblTitle);

            // Create Back Button.
            var btnBack = new UIButtonRow("Back");
            btnBack.Button.Clicked += btnBack_Clicked;
            mainLayout.Children.Add(btnBack);

            // Create a Wrapping Grid Layout Panel to hold our buttons in a nice flow.
            var lay = new WrapLayout();

            var btnControlDesktop = new UIButton("Desktop");
            btnControlDesktop.TextColor = Constants.COLOR_BLUE;
            btnControlDesktop.BackgroundColor = Color.White;
            btnControlDesktop.HorizontalOptions = LayoutOptions.Center;
            btnControlDesktop.Name = "Desktop";
            btnControlDesktop.Clicked += BtnDesktop_Clicked;
            lay.Children.Add(btnControlDesktop);

            // Create a button for each app.
            foreach (ConfigurationFormV2 config in FormMainMenu._APP_CONFIG.ConfigurationFormList.OrderBy(m => m.Title))
            {
                var btnControl = new UIButton(config.Title);

                // The match ignores case, so a default stored as "desktop" never marks any of
                // these buttons; the Desktop button gets no marker.
                if (FormMainMenu._APP_CONFIG.ValraTia.DefaultControlMobile.Equals(config.Title, StringComparison.InvariantCultureIgnoreCase))
                    btnControl.Text += " (default)";

                btnControl.BackgroundColor = Color.White;
                btnControl.TextColor = Constants.COLOR_BLUE;
                btnControl.Padding = new Thickness(6);
                // Name keeps the bare title, because Text may carry the " (default)" suffix and
                // the click handler looks the form up by Name.
                btnControl.Name = config.Title;
                btnControl.Clicked += b_Clicked;
                lay.Children.Add(btnControl);
            }

            // Create a vertical scroll view to put the grid menu layout inside of.
            var sc = new ScrollView();
            sc.Orientation = ScrollOrientation.Vertical;
            sc.Content = lay;

            mainLayout.Children.Add(sc);

            // Tell the content page to show the grid of controls.
            Content = mainLayout;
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

        #endregion

        #region Events.

        private async void BtnDesktop_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new FormDesktop());
        }

        private void btnBack_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        /// <summary>
        /// Shared by every interface button; the sender is always a UIButton, since only the loop
        /// above attaches this handler.
        /// </summary>
        private void b_Clicked(object sender, EventArgs e)
        {
            var btn = (UIButton)sender;

            //Get the configuration form based on button name and create a new page based on the name.
            var cf = FormMainMenu.GetConfigurationFormByName(btn.Name);
            var cfPage = FormMainMenu.GetActivityPage(cf);

            Navigation.PushAsync(cfPage);
        }

        #endregion
    }
}
