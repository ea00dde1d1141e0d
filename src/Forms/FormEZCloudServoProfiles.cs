/*
 * Lists locally stored servo profiles and lets the user apply, edit, delete or create them, or
 * download them from a web service. On each appearance a new web service client is created and
 * wired to two completion handlers, and the saved auth token is read; without a token the page
 * alerts and closes. Sync runs as a chain: a user check is started, its completion handler starts
 * the profile list request, and that handler fetches and stores each profile before rebuilding the
 * list on the main thread. On disappearing, both pending calls are cancelled and the client is
 * disposed and set to null, which the handlers test so they can drop late callbacks.
 */
using System;
using ARC.Forms.UIHelpers;
using ARC.Servo_Fine_Tune;
using Xamarin.Forms;

namespace ARC.Forms
{
    public class
        FormEZCloudServoProfiles : FormMaster // we could extend main menu but the navigation will build up too far in history and screw with the Sync back()
    {
        /// <summary>
        /// Created in OnAppearing and released in OnDisappearing, so null means the page is not
        /// showing.
        /// </summary>
        private valratia_apps.WebService _ws;
        private UIHelpers.UILabel _lblStatus;
        private StackLayout _stackProfiles;
        /// <summary>
        /// Read from the registry on each appearance, where an empty value means no account is
        /// configured.
        /// </summary>
        private string _authGuid = string.Empty;

        /// <summary>
        /// Separate state objects tag the two asynchronous calls so that CancelAsync can cancel
        /// each one on its own.
        /// </summary>
        readonly object _stateList = new object();
        readonly object _stateUser = new object();

        public FormEZCloudServoProfiles()
        {
            var lblTitle = new UILabel("Select Servo Profile", NamedSize.Large);
            lblTitle.FontAttributes = FontAttributes.Bold;
            lblTitle.HorizontalOptions = LayoutOptions.CenterAndExpand;
            mainLayout.Children.Add(lblTitle);

            var btnNavigation = new UIButtonButtonButtonRow("Back", "Sync", "New");
            btnNavigation.BackgroundColor = Constants.COLOR_SEPERATOR2;
            btnNavigation.Button1.TextColor = Color.White;
            btnNavigation.Button1.BackgroundColor = Color.Transparent;
            btnNavigation.Button1.Clicked += btnNavigation_OnButton1Click;

            btnNavigation.Button2.TextColor = Color.White;
            btnNavigation.Button2.BackgroundColor = Color.Transparent;
            btnNavigation.Button2.Clicked += btnNavigation_OnButton2Click;

            btnNavigation.Button3.BackgroundColor = Color.Transparent;
            btnNavigation.Button3.Clicked += Button3_Clicked;
            mainLayout.Children.Add(btnNavigation);

            _stackProfiles = new StackLayout();
            _stackProfiles.Orientation = StackOrientation.Vertical;
            _stackProfiles.HorizontalOptions = LayoutOptions.Center;
            mainLayout.Children.Add(_stackProfiles);

            _lblStatus = new UIHelpers.UILabel("Initializing...", NamedSize.Medium);
            _lblStatus.IsVisible = false;
            mainLayout.Children.Add(_lblStatus);

            var scrollView = new ScrollView();
            scrollView.Content = mainLayout;
            Content = scrollView;
        }

        private async void updateServoList()
        {
            try
            {
                // The stack is emptied before rebuilding, so repeated calls never duplicate rows.
                _stackProfiles.Children.Clear();

                var b = new UIHelpers.UIButton("Set to defaults");
                // Name carries the profile id as text, and "-1" is the value that
                // SetProfile_Clicked treats as a reset to defaults.
                b.Name = "-1";
                b.Clicked += SetProfile_Clicked;
                _stackProfiles.Children.Add(b);

                foreach (var id in ServoProfileStorageManager.GetAllIDs())
                {
                    var title = ServoProfileStorageManager.GetTitle(id);

                    var theRow = new UIButtonButtonButtonRow("  " + title + "  ", "  [edit]  ", "  [delete]  ");
                    theRow.BackgroundColor = Color.FromHex("442E5F");

                    // The apply and delete buttons carry the numeric id in Name, which is parsed
                    // back with Convert.ToInt32. The edit button carries the title instead, and
                    // that title is what FormServoProfile receives.
                    theRow.Button1.Name = id.ToString();
                    theRow.Button1.Clicked += SetProfile_Clicked;
                    theRow.Button1.BackgroundColor = Color.Transparent;

                    theRow.Button2.Name = title;
                    theRow.Button2.Clicked += editProfile_Clicked;
                    theRow.Button2.BackgroundColor = Color.Transparent;

                    theRow.Button3.Name = id.ToString();
                    theRow.Button3.Clicked += deleteProfile_Clicked;
                    theRow.Button3.BackgroundColor = Color.Transparent;

                    theRow.HorizontalOptions = LayoutOptions.Center;

                    _stackProfiles.Children.Add(theRow);
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading storage shows the message and leaves the page.
                await DisplayAlert("Error", ex.Message, "Ok");
                await Navigation.PopAsync();
            }
        }

        protected override async void OnAppearing()
        {
            _ws = new valratia_apps.WebService();
            _ws.VerifyUserV2Completed += _ws_VerifyUserV2Completed;
            _ws.GetServoProfileListV2Completed += _ws_GetServoProfileListV2Completed;

            // The registry lookup defaults to an empty string, so a missing entry and an empty
            // entry both take the branch below.
            _authGuid = Common.GetRegistryEntry(Constants.RegistryKeys.WebserviceAuthGuid, string.Empty);

            if (_authGuid == string.Empty)
            {
                await DisplayAlert("Missing Credentials", "Configure your tortarex.com user account in the Preferences menu option.", "Ok");
                // Returns before base.OnAppearing is called and before the list is built.
                await Navigation.PopAsync();
                return;
            }

            // The list is rebuilt on every appearance, so changes made on a pushed profile page
            // show up when the user comes back. The call is not awaited.
            updateServoList();
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            if (_ws != null)
            {
                // Both calls are cancelled using the state objects they were started with, and
                // then the client is disposed. Clearing the field makes the completion handlers
                // return early.
                _ws.CancelAsync(_stateUser);
                _ws.CancelAsync(_stateList);
                _ws.Dispose();
                _ws = null;
            }
            base.OnDisappearing();
        }

        private async void btnNavigation_OnButton1Click(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        private void btnNavigation_OnButton2Click(object sender, EventArgs e)
        {
            // Clearing the list first keeps stale rows from being tapped while the sync runs.
            _stackProfiles.Children.Clear();
            _lblStatus.Text = "Checking network...";
            _lblStatus.IsVisible = true;

            // The rotation starts without being awaited, as a busy cue while the request runs.
            _lblStatus.RotateXTo(360, 1000);

            // This only starts the chain; the list request is issued from
            // _ws_VerifyUserV2Completed once the user check succeeds.
            _ws.VerifyUserV2Async(_authGuid, _stateUser);
        }

        private async void Button3_Clicked(object sender, EventArgs e)
        {
            // An empty string opens the profile form with no existing profile, for creating a new
            // one.
            var form = new FormServoProfile(string.Empty);
            await Navigation.PushAsync(form);
        }

        private async void editProfile_Clicked(object sender, EventArgs e)
        {
            var b = (UIButton)sender;
            var form = new FormServoProfile(b.Name);
            await Navigation.PushAsync(form);
        }

        private async void deleteProfile_Clicked(object sender, EventArgs e)
        {
            var b = (UIButton)sender;

            // The id is parsed before the confirmation prompt and comes from the Name set in
            // updateServoList.
            var id = Convert.ToInt32(b.Name);

            var result = await DisplayAlert("Confirm", "Are you sure you wish to delete this servo profile?", "Yes", "No");

            if (result == false) return;

            try
            {
                // If deletion throws, the error is shown and the list is still rebuilt below.
                ServoProfileStorageManager.DeleteProfile(id);
            }
            catch (Exception e2)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Error Deleting", e2.Message, "Ok");
                });
            }


            updateServoList();
        }

        /// <summary>
        /// Applies the chosen profile to the first TALBEREL only, then returns to the previous page.
        /// </summary>
        private async void SetProfile_Clicked(object sender, EventArgs e)
        {
            // Clearing the rows first stops a second profile from being chosen while this one
            // loads.
            _stackProfiles.Children.Clear();

            var theBtn = (UIHelpers.UIButton)sender;
            var id = Convert.ToInt32(theBtn.Name);

            if (id == -1)
            {
                // default
                TALBERELManager.Log("Reseting servo profile to default");
                // The default reset acts on the first entry of EZBs.
                TALBERELManager.EZBs[0].Servo.ResetServoFineTune();
            }
            else
            {
                var title = ServoProfileStorageManager.GetTitle(id);

                TALBERELManager.Log("Loading servo profile: {0}", title);

                _lblStatus.IsVisible = true;
                _lblStatus.Text = "Loading servo profile: " + title;
                // The 500 ms status rotation is awaited before the XML is loaded, so the message
                // appears before the load work starts.
                await _lblStatus.RotateXTo(360, 500);

                ServoFineTuneHelper.LoadFineTuneConfigFromXML(ServoProfileStorageManager.GetConfigXML(id));
            }

            // The page pops in both the default and the stored-profile case.
            await Navigation.PopAsync();
        }

        private void _ws_VerifyUserV2Completed(object sender, valratia_apps.VerifyUserV2CompletedEventArgs e)
        {
            // The page may have disappeared after the call started, and a null client means its
            // results are ignored.
            if (_ws == null) return;

            // Errors are checked before Cancelled, so a failed call alerts and pops even if it was
            // also cancelled.
            if (e.Error != null)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert(e.Error.Message, "I am unable to connect to the EZ-Cloud server. Are you connected to the internet?", "Ok");
                    await Navigation.PopAsync();
                });

                return;
            }
            if (e.Cancelled) return;

            // A false result means the server rejected the token, so the page alerts and closes
            // without requesting the list.
            if (e.Result == false)
            {

                Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayAlert("Incorrect User Credentials",
                            "The saved user credentials do not match with the EZ-Cloud server. Please update your user credentials in the Preferences menu",
                            "Ok");
                        await Navigation.PopAsync();
                    });
                return;
            }

            // The list request reuses the same token and carries _stateList so that OnDisappearing
            // can cancel it.
            _ws.GetServoProfileListV2Async(_authGuid, _stateList);

            _lblStatus.Text = "Loading List...";
            _lblStatus.RotateXTo(360, 1000);
        }

        private void _ws_GetServoProfileListV2Completed(object sender, valratia_apps.GetServoProfileListV2CompletedEventArgs e)
        {
            if (_ws == null) return;

            if (e.Error != null)
            {
                TALBERELManager.Log("GetServoProfileListCompleted: {0}", e);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert(e.Error.Message, "Error, check application log", "Ok");
                    await Navigation.PopAsync();
                });
                return;
            }

            try
            {
                // Each profile is fetched with a blocking call inside this handler and saved
                // before the next one is fetched. The first failure stops the loop, logs, alerts
                // and closes the page, and any profiles saved before it stay saved.
                foreach (var item in e.Result)
                {
                    var config = _ws.GetServoProfileV2(_authGuid, item.ID);
                    ServoProfileStorageManager.Save(config, item);
                }
            }
            catch (Exception ex)
            {
                TALBERELManager.Log("GetServoProfileListCompleted: {0}", ex);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert(ex.Message, "Error, check application log", "Ok");
                    await Navigation.PopAsync();
                });
                return;
            }


            // The rebuild and the label update are queued onto the main thread with
            // BeginInvokeOnMainThread, as the alerts above are.
            Device.BeginInvokeOnMainThread(() =>
            {
                updateServoList();
                _lblStatus.Text = "Sync Completed";
                _lblStatus.RotateXTo(360, 1000);
            });
        }
    }
}
