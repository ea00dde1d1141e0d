/*
 * Checks the saved account against the web service, then creates one UCAutoUpdate control per
 * installed project and reports when they have all finished. OnAppearing makes a fresh service
 * client, reads the email and auth GUID from the registry and starts the check asynchronously. The
 * completion handler either alerts and pops the page, or lists the projects and adds their
 * updaters on the main thread. Each updater's completion rechecks the whole set. OnDisappearing
 * disposes the updaters and the client; it also nulls _ws, which makes a late verification result
 * return early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ARC.Config;
using ARC.Forms.UC;
using ARC.Forms.UIHelpers;
using Xamarin.Forms;

namespace ARC.Forms
{
    public class FormEZCloudLocalUpdate : FormMainMenuFrame
    {
        /// <summary>
        /// Created in OnAppearing and nulled in OnDisappearing. The completion handler treats null
        /// as a sign that the page has been left.
        /// </summary>
        valratia_apps.WebService _ws = null;
        
        string _email = string.Empty;
        string _authGuid = string.Empty;
        
        UILabel _lblStatus = null;
        StackLayout _slMainLayout = null;

        /// <summary>
        /// Filled on the main thread by the verification handler and emptied in OnDisappearing.
        /// </summary>
        private List<UCAutoUpdate> _Updaters = new List<UCAutoUpdate>();

        public FormEZCloudLocalUpdate()
            : base(SelectedPageEnum.Update_Apps)
        {
            _slMainLayout = new StackLayout() { Padding = new Thickness(0), Orientation = StackOrientation.Vertical };

            _lblStatus = new UILabel("Initializing...", NamedSize.Medium);
            _slMainLayout.Children.Add(_lblStatus);

            ScrollViewContent.Content = _slMainLayout;
        }

        protected override void OnAppearing()
        {
            // A new client on each appearance keeps the handler from being subscribed twice to the
            // same instance.
            _ws = new valratia_apps.WebService();
            _ws.VerifyUserV2Completed += new valratia_apps.VerifyUserV2CompletedEventHandler(_ws_VerifyUserV2Completed);

            _email = Common.GetRegistryEntry(Constants.RegistryKeys.Email, string.Empty);
            _authGuid = Common.GetRegistryEntry(Constants.RegistryKeys.WebserviceAuthGuid, string.Empty);

            // Only the email is required. An empty auth GUID is still sent to the service.
            if (_email == string.Empty)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Missing Credentials", "Configure your tortarex.com user account in the Preferences menu option.", "Ok");

                    await Navigation.PopAsync();
                });

                // On this path no verification starts, and base.OnAppearing is skipped.
                return;
            }


            // Returns at once; the result arrives in _ws_VerifyUserV2Completed.
            _ws.VerifyUserV2Async(_authGuid);

            _lblStatus.IsVisible = true;
            _lblStatus.Text = "Checking network...";
            // One full turn over 250 ms serves as a busy cue.
            _lblStatus.RotateXTo(_lblStatus.RotationX + 360, 250);

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // The updaters are disposed and taken off the page; OnAppearing adds new ones.
            foreach (UCAutoUpdate updater in _Updaters)
            {
                updater.Dispose();
                _slMainLayout.Children.Remove(updater);
            }
            _Updaters.Clear();

            // The guard keeps a second disappearance from disposing the client again.
            if (_ws != null)
            {
                _ws.Dispose();
                _ws = null;
            }

            base.OnDisappearing();
        }



        /// <summary>
        /// Checks run in a fixed order: page already left, connection error, cancellation, rejected
        /// credentials, and only then project listing.
        /// </summary>
        private void _ws_VerifyUserV2Completed(object sender, valratia_apps.VerifyUserV2CompletedEventArgs e)
        {
            if (_ws == null)
                return;

            if (e.Error != null)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert(e.Error.Message, "I am unable to connect to the EZ-Cloud server. Are you connected to the internet?", "Ok");
                    await Navigation.PopAsync();
                });
                return;
            }

            // A cancelled call ends silently and leaves the status text unchanged.
            if (e.Cancelled)
                return;

            if (!e.Result)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Incorrect User Credentials", "The saved user credentials do not match with the EZ-Cloud server. Please update your user credentials in the Preferences menu", "Ok");
                    await Navigation.PopAsync();
                });
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                _lblStatus.Text = "Checking for updates and starting downloads...";
            });

            try
            {
                var projectGuids = ProjectStorageManager.GetAllProjectIDs();
                if (projectGuids.Length == 0)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        _lblStatus.Text = "There are no robot apps installed";
                    });
                    return;
                }

                //Render a Updater for each project GUID
                var details = projectGuids.ToDictionary(id => id, ProjectStorageManager.GetDetails);
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Iterating projectGuids rather than the dictionary keeps the updaters in the
                    // order the storage manager returned them.
                    foreach (int projId in projectGuids)
                    {
                        var psd = details[projId];

                        var updater = new UCAutoUpdate(projId, psd.Filename, psd.ModifiedDateTime);
                        updater.OnCompleted += new UCAutoUpdate.OnCompletedHandler(updater_OnCompleted);
                        _Updaters.Add(updater);
                        _slMainLayout.Children.Add(updater);

                        psd = null;
                    }
                });
            }
            catch (Exception ex)
            {
                // The error is appended to the current status text rather than replacing it.
                Device.BeginInvokeOnMainThread(() => { _lblStatus.Text += "Error loading project list. " + ex.ToString(); });
            }
        }

        /// <summary>
        /// Returns as soon as any updater is incomplete, so the success message appears only once
        /// every updater in the list reports complete.
        /// </summary>
        private void updater_OnCompleted(UCAutoUpdate sender)
        {
            try
            {
                foreach (var updater in _Updaters)
                {
                    if (!updater.IsComplete)
                        return;
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    _lblStatus.TextColor = Color.FromHex("CE3991");
                    _lblStatus.Text = "All updates have been completed!";
                });
            }
            catch (Exception ex)
            {
                // Failures here are logged only; the user sees no message.
                TALBERELManager.Log("Error auto updating from file contents completed: {0}", ex);
            }
        }
    }
}
