/*
 * Lays out a page with a purple background: a narrow scrolling column of menu buttons on the left
 * and an empty scrolling content area on the right, which ScrollViewContent exposes for other code
 * to fill. The constructor highlights the button that matches the page passed in and records that
 * choice in the static _LastSelectedPage. Each menu button changes its text to "Loading..." while
 * it pushes its page and restores it afterwards. The WiFi button shows the current network name,
 * refreshed whenever the page appears and right after the button launches the Android WiFi
 * settings screen.
 */
using System;
using ARC.Forms.UIHelpers;
using SharedForms.Android;
using Xamarin.Forms;

namespace ARC.Forms
{
    public class FormMainMenuFrame : ContentPage
    {
        #region Member Variables.

        /// <summary>
        /// Static, so every frame shares it and it holds the page chosen by the most recently built
        /// frame that highlighted a button.
        /// </summary>
        public static SelectedPageEnum _LastSelectedPage;

        private ScrollView _svContent;
        /// <summary>
        /// Read-only access to the right-hand content area; the frame leaves it empty, so callers
        /// must set its Content.
        /// </summary>
        public ScrollView ScrollViewContent
        {
            get
            {
                return _svContent;
            }
        }

        /// <summary>
        /// Kept as a field, unlike the other buttons, because updateWifiNetwork rewrites its text
        /// after construction.
        /// </summary>
        UIButtonMenu _lblWifiSSID;

        /// <summary>
        /// Seven values each map to one menu button in the constructor's highlight switch; Main has
        /// no button.
        /// </summary>
        public enum SelectedPageEnum
        {
            Main,
            Installed_Apps,
            Update_Apps,
            Public_Apps,
            Private_Apps,
            Preferences,
            About,
            Log
        }

        #endregion

        #region Constructors.

        public FormMainMenuFrame(SelectedPageEnum selectedPage)
        {
            // Hides the navigation bar, so the left-hand menu is this page's way of moving to
            // other pages.
            NavigationPage.SetHasNavigationBar(this, false);

            var mainLayout = new StackLayout
            {
                BackgroundColor = Color.FromHex("442E5F"),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0),
            };

            StackLayout menuColumn = new StackLayout
            {
                Padding = new Thickness(0, 10, 0, 10),
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start
            };

            var btnMenu_Installed_Apps = new UIButtonMenu("Installed Robot Apps");
            btnMenu_Installed_Apps.Clicked += btnEZCloudLocal_Clicked;
            menuColumn.Children.Add(btnMenu_Installed_Apps);

            var btnMenu_Update_Apps = new UIButtonMenu("Update Installed Apps");
            btnMenu_Update_Apps.Clicked += btnUpdate_Clicked;
            menuColumn.Children.Add(btnMenu_Update_Apps);

            var btnMenu_EZ_Cloud = new UIButtonMenu("Public EZ-Cloud Apps");
            btnMenu_EZ_Cloud.Clicked += btnEZCloudPublic_Clicked;
            menuColumn.Children.Add(btnMenu_EZ_Cloud);

            var btnMenu_EZ_Cloud_Private = new UIButtonMenu("My EZ-Cloud Apps");
            btnMenu_EZ_Cloud_Private.Clicked += btnEZCloudPrivate_Clicked;
            menuColumn.Children.Add(btnMenu_EZ_Cloud_Private);

            var btnMenu_Preferences = new UIButtonMenu("Preferences");
            btnMenu_Preferences.Clicked += btnPreferences_Clicked;
            menuColumn.Children.Add(btnMenu_Preferences);

            var btnLog = new UIButtonMenu("Application Log");
            btnLog.Clicked += btnLog_Clicked; ;
            menuColumn.Children.Add(btnLog);

            _lblWifiSSID = new UIButtonMenu("Wifi: n/a");
            _lblWifiSSID.Clicked += lblWifiSSID_Clicked;
            menuColumn.Children.Add(_lblWifiSSID);

            var btnMenu_About = new UIButtonMenu("About");
            btnMenu_About.Clicked += btnAbout_Clicked;
            menuColumn.Children.Add(btnMenu_About);

            // The menu is held at a requested width of 230, with 200 as its minimum, and does not
            // expand sideways; the content view added next takes the remaining width through
            // FillAndExpand.
            var svMenu = new ScrollView()
            {
                Padding = new Thickness(0),
                Orientation = ScrollOrientation.Vertical,
                HorizontalOptions=LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Fill,
                Content = menuColumn,
                WidthRequest = 230,
                MinimumWidthRequest = 200
            };

            mainLayout.Children.Add(svMenu);

            _svContent = new ScrollView
            {
                Padding = new Thickness(0),
                Orientation = ScrollOrientation.Vertical,
                HorizontalOptions=LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill
            };

            mainLayout.Children.Add(_svContent);

            //Highlight the button of the page that we are on.
            switch (selectedPage)
            {
                // Each case gives one button the selected colours and stores the page.
                // SelectedPageEnum.Main has no case, so it highlights nothing and leaves
                // _LastSelectedPage at its earlier value.
                case SelectedPageEnum.About:
                    btnMenu_About.BackgroundColor = Constants.COLOR_MENU_BG_SELECTED;
                    btnMenu_About.TextColor = Constants.COLOR_MENU_FG_SELECTED;
                    _LastSelectedPage = selectedPage;
                    break;

                case SelectedPageEnum.Installed_Apps:
                    btnMenu_Installed_Apps.BackgroundColor = Constants.COLOR_MENU_BG_SELECTED;
                    btnMenu_Installed_Apps.TextColor = Constants.COLOR_MENU_FG_SELECTED;
                    _LastSelectedPage = selectedPage;
                    break;

                case SelectedPageEnum.Update_Apps:
                    btnMenu_Update_Apps.BackgroundColor = Constants.COLOR_MENU_BG_SELECTED;
                    btnMenu_Update_Apps.TextColor = Constants.COLOR_MENU_FG_SELECTED;
                    _LastSelectedPage = selectedPage;
                    break;

                case SelectedPageEnum.Log:
                    btnLog.BackgroundColor = Constants.COLOR_MENU_BG_SELECTED;
                    btnLog.TextColor = Constants.COLOR_MENU_FG_SELECTED;
                    _LastSelectedPage = selectedPage;
                    break;

                case SelectedPageEnum.Preferences:
                    btnMenu_Preferences.BackgroundColor = Constants.COLOR_MENU_BG_SELECTED;
                    btnMenu_Preferences.TextColor = Constants.COLOR_MENU_FG_SELECTED;
                    _LastSelectedPage = selectedPage;
                    break;

                case SelectedPageEnum.Private_Apps:
                    btnMenu_EZ_Cloud_Private.BackgroundColor = Constants.COLOR_MENU_BG_SELECTED;
                    btnMenu_EZ_Cloud_Private.TextColor = Constants.COLOR_MENU_FG_SELECTED;
                    _LastSelectedPage = selectedPage;
                    break;

                case SelectedPageEnum.Public_Apps:
                    btnMenu_EZ_Cloud.BackgroundColor = Constants.COLOR_MENU_BG_SELECTED;
                    btnMenu_EZ_Cloud.TextColor = Constants.COLOR_MENU_FG_SELECTED;
                    _LastSelectedPage = selectedPage;
                    break;
            }

            Content = mainLayout;
        }

        #endregion

        #region Public methods.

        /// <summary>
        /// The original text is held in orig and put back once the awaited push completes, so
        /// "Loading..." shows only while the new page is being pushed; every menu handler below
        /// follows the same pattern.
        /// </summary>
        private async void btnUpdate_Clicked(object sender, EventArgs e)
        {
            UIButtonMenu btn = (UIButtonMenu)sender;
            var orig = btn.Text;
            btn.Text = "Loading...";
            await Navigation.PushAsync(new FormEZCloudLocalUpdate());
            btn.Text = orig;
        }
        #endregion

        #region Private methods.

        protected override void OnAppearing()
        {
            // Refreshing before the base call replaces the initial "Wifi: n/a" text each time the
            // page appears, so the button reflects the network in use at that point.
            updateWifiNetwork();
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private void updateWifiNetwork()
        {
            var SSID = SharedForms.Android.Common.GetCurrentWiFiSSID();
            // An empty string and Android's "<unknown ssid>" placeholder both mean no name is
            // available, so the button falls back to a prompt for WiFi settings. A null result
            // matches neither test and produces "WiFi SSID: " with no name after it.
            if (SSID == string.Empty || SSID == "<unknown ssid>")
            {
                _lblWifiSSID.Text = "WiFi Settings";
                return;
            }

            _lblWifiSSID.Text = "WiFi SSID: " + SSID;
        }

        #endregion

        #region Events.

        private async void btnEZCloudPrivate_Clicked(object sender, EventArgs e)
        {
            UIButtonMenu btn = (UIButtonMenu)sender;
            var orig = btn.Text;
            btn.Text = "Loading...";
            await Navigation.PushAsync(new FormEZCloudPrivate());
            btn.Text = orig;
        }

        private async void btnPreferences_Clicked(object sender, EventArgs e)
        {
            UIButtonMenu btn = (UIButtonMenu)sender;
            var orig = btn.Text;
            btn.Text = "Loading...";
            await Navigation.PushAsync(new FormPreferences());
            btn.Text = orig;
        }

        private async void btnEZCloudLocal_Clicked(object sender, EventArgs e)
        {
            UIButtonMenu btn = (UIButtonMenu)sender;
            var orig = btn.Text;
            btn.Text = "Loading...";
            await Navigation.PushAsync(new FormEZCloudLocal());
            btn.Text = orig;
        }

        private async void btnLog_Clicked(object sender, EventArgs e)
        {
            UIButtonMenu btn = (UIButtonMenu)sender;
            var orig = btn.Text;
            btn.Text = "Loading...";
            await Navigation.PushAsync(new FormLog());
            btn.Text = orig;
        }

        private async void btnEZCloudPublic_Clicked(object sender, EventArgs e)
        {
            UIButtonMenu btn = (UIButtonMenu)sender;
            var orig = btn.Text;
            btn.Text = "Loading...";
            await Navigation.PushAsync(new FormEZCloudPublic1());
            btn.Text = orig;
        }

        private async void btnAbout_Clicked(object sender, EventArgs e)
        {
            UIButtonMenu btn = (UIButtonMenu)sender;
            var orig = btn.Text;
            btn.Text = "Loading...";
            await Navigation.PushAsync(new FormAbout());
            btn.Text = orig;
        }

        private void lblWifiSSID_Clicked(object sender, EventArgs e)
        {
            // The using block disposes the Intent as soon as MainActivity.Instance has started the
            // system WiFi settings screen.
            using (var _Intent = new Android.Content.Intent(Android.Provider.Settings.ActionWifiSettings))
                MainActivity.Instance.StartActivity(_Intent);

            // StartActivity returns without waiting for the user, so this refresh reads the
            // connection as it stands at the moment of the tap.
            updateWifiNetwork();
        }

        #endregion
    }
}
