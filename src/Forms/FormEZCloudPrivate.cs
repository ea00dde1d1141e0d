using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using ARC.valratia_apps;
using ARC.Forms.UIHelpers;
using ARC.Forms.UC;

#pragma warning disable 168
#pragma warning disable 162
#pragma warning disable 219


#pragma warning disable 1998

namespace ARC.Forms {
    /// <summary>
    /// Private Apps menu frame logic.
    /// This form will query the tortarex.com web server for the folder list of projects for the logged in user. 
    /// The GetEZBuilderFileInfoV4Async is used to get the details of each private file.
    /// The UCEZCloudFileItem is used to prepare the UC based on the private details.
    /// We add items to the stack layout list when they're finished downloading the file info.
    /// </summary>
    public class FormEZCloudPrivate : FormMainMenuFrame {

        /// <summary>
        /// The webservice connection to tortarex.com
        /// </summary>
        private valratia_apps.WebService _ws;
        /// <summary>
        /// The state object we will pass to the user authentication webservice.
        /// if we decide we want to cancel the query, all the active states will be canceled
        /// </summary>
        private object _stateUser = new object();
        /// <summary>
        /// The state object we will pass to the request list of projects webservice complete event.
        /// </summary>
        private object _stateList = new object();
        /// <summary>
        /// List of file info we've requested.
        /// When its complete, we cancel any left over waiting and clear the list.
        /// </summary>
        private List<object> _stateInfos = new List<object>();

        /// <summary>
        /// The auth guid of the logged in user with webservice requests. This is needed to get the list of private projects, and get the info of the private projects
        /// </summary>
        private string _authGuid = String.Empty;

        /// <summary>
        /// Counter for how many individual apps are left to download details info about.
        /// </summary>
        private int _itemsLeftToDownload;

        /// <summary>
        /// Show a status label while we query stuff.
        /// </summary>
        private UILabel _lblStatus;
        /// <summary>
        /// The list of apps loaded. We'll add when done loading their details.
        /// </summary>
        private StackLayout _stackApps;
        public FormEZCloudPrivate() : base(SelectedPageEnum.Private_Apps) {
            // Crate layout and scroll view
            StackLayout stackMessage = new StackLayout{Padding = new Thickness(0), Orientation = StackOrientation.Vertical};
            // Create labels using Font size as parameter
            _lblStatus = new UILabel("Initializing...");
            stackMessage.Children.Add(_lblStatus);
            // Stack to hold the apps
            _stackApps = new StackLayout();
            _stackApps.Orientation = StackOrientation.Vertical;
            stackMessage.Children.Add(_stackApps);

            // Add final stackmessage to scroll view
            ScrollViewContent.Content = stackMessage;
        }

        /// <summary>
        /// Overridden to handle webservice calls. The webservices are bound in here and the initial validate user call is made.
        /// This method will call the webservice callbacks.
        /// </summary>
        protected override void OnAppearing() {
            // A fresh service object is made on each appearance because OnDisappearing disposes
            // and nulls the previous one.
            _ws = new WebService();
            _ws.GetEZBuilderFileListV4Completed += _ws_GetEZBuilderFileListV4Completed;
            _ws.GetEZBuilderFileInfoV4Completed += _ws_GetEZBuilderFileInfoV4Completed;
            _ws.VerifyUserV2Completed += _ws_VerifyUserV2Completed;

            // get auth guid. Don't do anything if it is empty.
            _authGuid = Common.GetRegistryEntry(Constants.RegistryKeys.WebserviceAuthGuid, String.Empty);
            // With no saved auth guid no web call is made; the page is popped and the alert is
            // queued to the main thread.
            if (_authGuid == String.Empty) {
                // Error
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                    this.DisplayAlert("Missing Credentials", "Configure your tortarex.com user account in the Preferences menu option.", "Ok");
                });
                Navigation.PopAsync();
                return;
            }

            // Using the web service call, we want to validate the user with the web web service. If it succeeds in this callback
            _ws.VerifyUserV2Async(_authGuid, _stateUser);

            // The status label is made visible again because a previous load may have hidden it
            // once all items finished.
            _lblStatus.IsVisible = true;
            _lblStatus.Text = "Checking network...";

            // Run base class appearing method
            base.OnAppearing();
        }

        /// <summary>
        /// Makes the web service call to let it know we want to cancel any requests
        /// </summary>
        protected override void OnDisappearing() {
            // The null check covers leaving the page after the missing-credentials path, where the
            // service was still created but nothing was started.
            if (_ws != null) {
                // Cancel projects that are looking for info
                foreach (object state in _stateInfos) {
                    // Each outstanding info request is cancelled by the same state object it was
                    // started with, so the list must hold every state passed to
                    // GetEZBuilderFileInfoV4Async.
                    _ws.CancelAsync(state);
                }
                _stateInfos.Clear();
                // Cancel projects that are verifying users
                _ws.CancelAsync(_stateUser);
                _ws.CancelAsync(_stateList);
                _stackApps.Children.Clear();
                // Setting _ws to null after disposing is what the completion handlers check to
                // ignore results that arrive after the page has gone.
                _ws.Dispose();
                _ws = null;
            }
            base.OnDisappearing();
        }

        /// <summary>
        /// Web services user verified callback. This is where the verification result is checked
        /// and, if valid, the list of the user's projects is requested.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _ws_VerifyUserV2Completed(object sender, VerifyUserV2CompletedEventArgs e) {
            // Null, we've disposed so don't do stuff
            if (_ws == null) {
                // A completion that arrives after OnDisappearing must not start the file list
                // request on a disposed service.
                return;
            }
            // Any errors.
            if (e.Error != null) {
                // Error completing
                TALBERELManager.Log("Verify User Completed: {0}", e);
                // Completion events may run off the UI thread, so alerts and navigation are
                // marshalled to the main thread.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () => {
                    await DisplayAlert(e.Error.Message, "I am unable to connect to the EZ-Cloud server. Are you connected to the internet?", "Ok");
                    await this.Navigation.PopAsync();
                });
                return;
            }
            // Any cancellations
            if (e.Cancelled) {
                // A cancelled call means the page is leaving, so nothing is shown.
                return;
            }
            // Handle result
            if (e.Result == false) {
                // Error result
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () => {
                    // A false result means the saved guid was rejected; the user is sent back
                    // rather than shown an empty list.
                    await DisplayAlert("Incorrect User Credentials",
                        "The saved user credentials do not match with the EZ-Cloud server. Please update your user credentials in the Preferences menu", "Ok");
                    await this.Navigation.PopAsync();
                });
                return;
            }

            // Get the list of projects
            _ws.GetEZBuilderFileListV4Async(_authGuid, new int[]{}, false, FileSortTypeEnum.Modified, FileSortDirectionEnum.Descending, -1, string.Empty, false, false, false, _stateList);

            // Display indicator
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                _lblStatus.Text = "Loading Results...";
            });
        }

        /// <summary>
        /// Web services file list completed. When completed, request the info of the single apps in the event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _ws_GetEZBuilderFileListV4Completed(object sender, GetEZBuilderFileListV4CompletedEventArgs e) {
            // Null, we've disposed so don't do stuff
            if (_ws == null) {
                return;
            }
            // Any errors.
            if (e.Error != null) {
                // Error completing
                TALBERELManager.Log("GetEZBuilderFileListV3Completed: {0}", e);
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () => {
                    await DisplayAlert(e.Error.Message, "Error, check application log", "Ok");
                    await this.Navigation.PopAsync();
                });
                return;
            }
            // Any cancellations
            if (e.Cancelled) {
                return;
            }
            // Got our list of apps. We init the counter so we know when all are loaded
            _itemsLeftToDownload = e.Result.Length;
            // The counter is set before this check, so with zero results it stays at zero and the
            // status text explains the empty library.
            if (e.Result.Length == 0) {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                    _lblStatus.Text = "No apps in your private library";
                });
                return;
            }
            // For each project, request the full info
            foreach (int id in e.Result) {
                // Each request gets its own state object so OnDisappearing can cancel them one by
                // one.
                object state = new object();
                _ws.GetEZBuilderFileInfoV4Async(_authGuid, id, state);
                // The state is added after the async call starts; OnDisappearing and this loop
                // both touch _stateInfos, so they are expected to run on the same thread.
                _stateInfos.Add(state);
            }
        }

        /// <summary>
        /// Web service completed getting the info on a single project. Callback will parse info.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _ws_GetEZBuilderFileInfoV4Completed(object sender, GetEZBuilderFileInfoV4CompletedEventArgs e) {
            // Subtract from items left to load
            _itemsLeftToDownload -= 1;
            // Null, we've disposed so don't do stuff
            if (_ws == null) {
                // The counter is decremented before this check, so cancelled or late results still
                // count down.
                return;
            }
            // Any errors.
            if (e.Error != null) {
                // Error completing
                TALBERELManager.Log("GetEZBuilderFileInfoV3Completed: {0}", e);
                // Only the first failure alerts and pops; the remaining info requests are cancelled
                // and later failures find the list empty.
                if (_stateInfos.Count == 0) {
                    return;
                }
                foreach (object state in _stateInfos) {
                    _ws.CancelAsync(state);
                }
                _stateInfos.Clear();
                // Any single failed info request pops the whole page, discarding items already
                // shown.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () => {
                    await DisplayAlert(e.Error.Message, "Error, check application log", "Ok");
                    await this.Navigation.PopAsync();
                });
                return;
            }
            // Any cancellations
            if (e.Cancelled) {
                return;
            }
            // Handle stack layout. If null, we've been disposed so don't do stuff
            if (_stackApps == null) {
                // Even after the checks above, item creation runs later on the main thread, so the
                // page may have been cleared by then.
                return;
            }
            // Invoke on main thread so we don't get a cross thread issue
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                // The remote result is wrapped in the same details type the installed list uses,
                // so one item view serves both pages.
                UCEZCloudFileItem viewItem = new UCEZCloudFileItem(new ProjectStorageManager.ProjectStorageDetails(e.Result));
                _stackApps.Children.Add(viewItem);

                // If more than zero, we have more left to download still. Update indicator lable
                _lblStatus.Text = $"Loading Results... ({_itemsLeftToDownload} items remaining)";

                // If zero after minus, hide the indicator
                if (_itemsLeftToDownload == 0) {
                    // The label is hidden only when the count reaches exactly zero; errors pop the
                    // page instead of finishing the count.
                    _lblStatus.IsVisible = false;
                }
            });
        }
    }
}
