/*
 * Gathers search filters for public apps and hands them to the results page. On each appearance it
 * reads a stored auth GUID; if there is none it alerts and leaves, otherwise it asks the web
 * service to verify the user. A successful verification starts the category and customer list
 * requests together. Each list completion fills its picker on the UI thread and sets a flag, and
 * once both flags are set the Defaults and Search buttons are enabled and the status label is
 * hidden. Search packs the current picker, text and switch values into SearchDetails and pushes
 * FormEZCloudPublic2.
 */
using System;
using Xamarin.Forms;



using ARC.Forms.UC;
using ARC.valratia_apps;
using Android.OS;
using ARC.Forms.UIHelpers;

namespace ARC.Forms
{
    public class FormEZCloudPublic1 : FormMainMenuFrame
    {
        /// <summary>
        /// Created on each appearance in OnAppearing, then disposed and nulled in OnDisappearing.
        /// The completion handlers treat null as a sign the page has gone and ignore results that
        /// arrive late.
        /// </summary>
        private valratia_apps.WebService _ws;

        private UILabel _lblStatus;
        private UIButtonButtonRow _btnSearch;
        private UILabelPickerRow _lvCategory;
        private UILabelPickerRow _lvCustomerId;
        private UILabelInputRow _tbSearchText;
        private UILabelSwitchRow _swCertified;
        private UILabelSwitchRow _swRevolution;
        private UILabelSwitchRow _swMobileOptimized;
        
        /// <summary>
        /// Set by the two list completions and read together by updateStatusWhenDone. Nothing
        /// resets them, so on a later appearance the buttons come back on as soon as either list
        /// completes again.
        /// </summary>
        private bool _statusCustomerListUpdated = false;
        private bool _statusCategoryListUpdated = false;

        /// <summary>
        /// Each asynchronous call gets its own user-state token so that CancelAsync can target that
        /// call.
        /// </summary>
        private object _stateUser = new Object();
        private object _stateCategories = new Object();
        private object _stateCustomers = new Object();

        /// <summary>
        /// Shared by both list handlers, so if both lists fail only the first failure shows an
        /// alert and pops the page. The check runs inside the UI-thread callback, so the two checks
        /// run one after the other.
        /// </summary>
        private bool _listErrorShown = false;

        private string _authGuid = String.Empty;

        public FormEZCloudPublic1() : base(SelectedPageEnum.Public_Apps)
        {
            StackLayout mainLayout = new StackLayout();
            mainLayout.Padding = new Thickness(0);
            mainLayout.Orientation = StackOrientation.Vertical;


            _btnSearch = new UIButtonButtonRow("Defaults", "Search");
            _btnSearch.BackgroundColor = Constants.COLOR_BLUE;
            _btnSearch.Button1.BackgroundColor = Constants.COLOR_BLUE;
            _btnSearch.Button2.BackgroundColor = Constants.COLOR_BLUE;
            _btnSearch.Button1.TextColor = Color.White;
            _btnSearch.Button2.TextColor = Color.White;
            // Both buttons stay disabled until both picker lists have loaded.
            _btnSearch.Button1.IsEnabled = false;
            _btnSearch.Button2.IsEnabled = false;

            _btnSearch.Button1.Clicked += Defaults_Clicked;
            _btnSearch.Button2.Clicked += Search_Clicked;

            mainLayout.Children.Add(_btnSearch);
            
            _lblStatus = new UILabel("Initializing...", NamedSize.Medium);
            mainLayout.Children.Add(_lblStatus);

            _lvCategory = new UILabelPickerRow("Robot Type");
            _lvCategory.Padding = new Thickness(0, 0, 10, 0);
            mainLayout.Children.Add(_lvCategory);

            _lvCustomerId = new UILabelPickerRow("Apps Made By");
            _lvCustomerId.Padding = new Thickness(0, 0, 10, 0);
            mainLayout.Children.Add(_lvCustomerId);

            _tbSearchText = new UILabelInputRow("Keyword Search", String.Empty, Keyboard.Text);
            _tbSearchText.TextBox.Placeholder = "(optional)";
            _tbSearchText.Padding = new Thickness(0, 0, 10, 0);
            mainLayout.Children.Add(_tbSearchText);

            _swCertified = new UILabelSwitchRow("Certified Apps", true);
            _swCertified.Padding = new Thickness(0, 0, 10, 0);
            mainLayout.Children.Add(_swCertified);

            _swRevolution = new UILabelSwitchRow("3D Printable Robots", true);
            _swRevolution.Padding = new Thickness(0, 0, 10, 0);
            mainLayout.Children.Add(_swRevolution);

            _swMobileOptimized = new UILabelSwitchRow("Mobile Optimized Apps", true);
            _swMobileOptimized.Padding = new Thickness(0, 0, 10, 0);
            mainLayout.Children.Add(_swMobileOptimized);

            
            
            ScrollViewContent.Content = mainLayout;
            
        }

        protected override void OnAppearing()
        {
            _ws = new WebService();
            _ws.VerifyUserV2Completed += _ws_VerifyUserV2Completed;
            _ws.GetEZBuilderCategoryListCompleted += _ws_GetEZBuilderCategoryListCompleted;
            _ws.GetEZBuilderCustomerListV2Completed += _ws_GetEZBuilderCustomerListV2Completed;

            // An empty string is the default returned when no entry is stored, and it is taken to
            // mean no account has been set up.
            _authGuid = Common.GetRegistryEntry(Constants.RegistryKeys.WebserviceAuthGuid, String.Empty);

            if (_authGuid == String.Empty)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Missing Credentials", "Configure your tortarex.com user account in the Preferences menu option.", "Ok");
                });

                // Called immediately while the alert waits in the UI-thread queue. Returning here
                // skips verification and base.OnAppearing.
                Navigation.PopAsync();
                return;
            }

            _ws.VerifyUserV2Async(_authGuid, _stateUser);
            _lblStatus.IsVisible = true;
            _lblStatus.Text = "Checking network...";
            _btnSearch.Button1.IsEnabled = false;
            _btnSearch.Button2.IsEnabled = false;
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            if (_ws != null)
            {
                // Only the verification call is cancelled through its token; the service is then
                // disposed.
                _ws.CancelAsync(_stateUser);

                _ws.Dispose();
                _ws = null;
            }

            base.OnDisappearing();
        }

        /// <summary>
        /// Second step of the startup chain. An error or a false result each shows an alert and
        /// pops the page, and a cancelled call simply stops. Only a true result starts the list
        /// requests.
        /// </summary>
        private void _ws_VerifyUserV2Completed(object sender, VerifyUserV2CompletedEventArgs e)
        {
            if (_ws == null)
            {
                return;
            }

            if (e.Error != null)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert(e.Error.Message, "I am unable to connect to the EZ-Cloud server. Are you connected to the internet?", "Ok");
                    await Navigation.PopAsync();
                });
                return;
            }

            if (e.Cancelled)
            {
                return;
            }

            if (!e.Result)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Incorrect User Credentials", "The saved user credentials do not match with the EZ-Cloud server. Please update your user credentials in the Preferences menu", "Ok");
                    await Navigation.PopAsync();
                });
                return;
            }

            // Both lists are requested in parallel and may complete in either order, so each
            // completion sets its own flag.
            _ws.GetEZBuilderCategoryListAsync(_stateCategories);
            _ws.GetEZBuilderCustomerListV2Async(_authGuid, _stateCustomers);

            Device.BeginInvokeOnMainThread(() =>
            {
                _lblStatus.Text = "Syncing menu options...";
            });
        }

        /// <summary>
        /// Enables the buttons only when both lists are in. Each list handler calls this after
        /// setting its flag, so whichever list completes second is the one that enables them.
        /// </summary>
        private void updateStatusWhenDone()
        {
            if (_statusCategoryListUpdated && _statusCustomerListUpdated)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    _btnSearch.Button1.IsEnabled = true;
                    _btnSearch.Button2.IsEnabled = true;
                    _lblStatus.IsVisible = false;
                });
            }
        }

        /// <summary>
        /// Rebuilds the maker picker. The first entry is "Anyone" with value -1, followed by one
        /// entry per customer whose value is that customer's ID.
        /// </summary>
        private void _ws_GetEZBuilderCustomerListV2Completed(object sender, GetEZBuilderCustomerListV2CompletedEventArgs e)
        {
            if (_ws == null)
            {
                return;
            }

            if (e.Error != null)
            {
                // The failure is logged on the service thread before the alert is queued.
                TALBERELManager.Log("GetEZBuildercustomerListCompleted: {0}", e);

                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (_listErrorShown)
                        return;
                    _listErrorShown = true;
                    await DisplayAlert(e.Error.Message, "Error, check application log", "Ok");
                    await Navigation.PopAsync();
                });
                return;
            }

            if (e.Cancelled)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                _lvCustomerId.Picker.Clear();
                _lvCustomerId.Picker.AddItem("Anyone", -1);

                foreach (EZBuilderCustomerV3 c in e.Result)
                {
                    // A customer with 12 apps is shown as its username followed by "(12)".
                    _lvCustomerId.Picker.AddItem(String.Format("{0} ({1})", c.Username, c.AppCount), c.ID);
                }

                // -1 selects the leading "Anyone" entry.
                _lvCustomerId.Picker.SelectedValue = -1;
            });

            _statusCustomerListUpdated = true;
            updateStatusWhenDone();
        }

        /// <summary>
        /// Follows the same pattern for the robot type picker: "All" with value -1 comes first,
        /// then each category's title with its Id. It also shares the error flag and the readiness
        /// check with the customer handler.
        /// </summary>
        private void _ws_GetEZBuilderCategoryListCompleted(object sender, GetEZBuilderCategoryListCompletedEventArgs e)
        {
            if (_ws == null)
            {
                return;
            }

            if (e.Error != null)
            {
                TALBERELManager.Log("GetEZBuilderCategoryListCompleted: {0}", e);

                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (_listErrorShown)
                        return;
                    _listErrorShown = true;
                    await DisplayAlert(e.Error.Message, "Error, check application log", "Ok");
                    await Navigation.PopAsync();
                });
                return;
            }

            if (e.Cancelled)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                _lvCategory.Picker.Clear();
                _lvCategory.Picker.AddItem("All", -1);

                foreach (EZBuilderCategoryInfo ci in e.Result)
                {
                    _lvCategory.Picker.AddItem(ci.Title, ci.Id);
                }

                _lvCategory.Picker.SelectedValue = -1;
            });

            _statusCategoryListUpdated = true;
            updateStatusWhenDone();
        }

        /// <summary>
        /// Resets the filters: the maker goes to -1 ("Anyone"), the robot type goes to the entry
        /// whose value is 2, all three switches are turned on and the keyword is cleared.
        /// </summary>
        void Defaults_Clicked(object sender, EventArgs e)
        {
            _lvCustomerId.Picker.SelectedValue = -1;
            _lvCategory.Picker.SelectedValue = 2;
            _swCertified.Checked = true;
            _swMobileOptimized.Checked = true;
            _swRevolution.Checked = true;
            _tbSearchText.Text = String.Empty;
        }

        /// <summary>
        /// Picker values go through Convert.ToInt32, so a -1 from "All" or "Anyone" reaches the
        /// results page unchanged and is sent to the server as the filter value.
        /// </summary>
        async void Search_Clicked(object sender, EventArgs e)
        {
            FormEZCloudPublic2 fcp = new FormEZCloudPublic2(new FormEZCloudPublic2.SearchDetails() { CategoryId = Convert.ToInt32(_lvCategory.Picker.SelectedValue), CustomerId = Convert.ToInt32(_lvCustomerId.Picker.SelectedValue), SearchText = _tbSearchText.Text, IsCertified = _swCertified.Checked, IsRevolution = _swRevolution.Checked, IsMobile = _swMobileOptimized.Checked });
            await Navigation.PushAsync(fcp);
        }
    }
}
