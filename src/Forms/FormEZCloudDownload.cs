using ARC.valratia_apps;
using TALBEREL;
using Xamarin.Forms;
using System;
using ARC.Forms.UIHelpers;
using Android.Views;
using System.Net;
using ARC.Config;

namespace ARC.Forms
{
    /// <summary>
    /// Downloads one cloud project and then all servo profiles on a background thread, with
    /// progress shown and a cancel option that is checked between reads.
    /// </summary>
    public class FormEZCloudDownload : FormMaster
    {
        ProjectStorageManager.ProjectStorageDetails _pd;

        /// <summary>
        /// Written on the UI thread and read on the download thread; it is only ever set to true
        /// during the page's lifetime.
        /// </summary>
        bool _canceled = false;
        System.Timers.Timer _timer;
        string _authGuid = string.Empty;
        UILabel _lblDownloading;
        UILabel _lblTitle;
        UILabel _downloadPercent;
        ProgressBar _progressBar;
        UIButton _btnCancel;

        public FormEZCloudDownload(ProjectStorageManager.ProjectStorageDetails pd) : base()
        {
            _pd = pd;

            #region Title
            _lblTitle = new UILabel(pd.Filename, NamedSize.Large);
            _lblTitle.FontAttributes = FontAttributes.Bold;
            _lblTitle.HorizontalOptions = LayoutOptions.CenterAndExpand;
            this.mainLayout.Children.Add(_lblTitle);
            #endregion

            #region Downloading
            _lblDownloading = new UILabel(string.Empty, NamedSize.Large);
            _lblDownloading.Text = "Downloading...";
            _lblDownloading.HorizontalOptions = LayoutOptions.CenterAndExpand;
            _lblDownloading.VerticalOptions = LayoutOptions.CenterAndExpand;
            this.mainLayout.Children.Add(_lblDownloading);
            #endregion

            #region Download Percentage
            _downloadPercent = new UILabel("0%", NamedSize.Large);
            _downloadPercent.HorizontalOptions = LayoutOptions.CenterAndExpand;
            this.mainLayout.Children.Add(_downloadPercent);
            #endregion

            #region ProgressBar
            _progressBar = new ProgressBar();
            _progressBar.Progress = 0;
            _progressBar.HorizontalOptions = LayoutOptions.FillAndExpand;
            this.mainLayout.Children.Add(_progressBar);
            #endregion

            // add a cancel button
            _btnCancel = new UIButton("Cancel");
            _btnCancel.BackgroundColor = Color.White;
            _btnCancel.TextColor = Color.Black;
            _btnCancel.HorizontalOptions = LayoutOptions.Start;
            _btnCancel.Clicked += Cancel_Clicked;
            mainLayout.Children.Add(_btnCancel);

            // add the main layout to the content
            this.Content = mainLayout;
        }

        /// <summary>
        /// Each appearance starts a new timer and a new download thread.
        /// </summary>
        protected override void OnAppearing()
        {
            // get the registry auth guid for the webservice request
            _authGuid = Common.GetRegistryEntry(Constants.RegistryKeys.WebserviceAuthGuid, string.Empty);

            // run the title scale timer
            _timer = new System.Timers.Timer();
            _timer.Elapsed += _timer_Elapsed;
            _timer.Interval = 3000;
            _timer.AutoReset = true;
            _timer.Start();

            _lblDownloading.RotateXTo(_lblDownloading.RotationX + 360, 1000, Easing.Linear);

            // on our own thread, download project from the cloud...
            System.Threading.Thread t = new System.Threading.Thread(downlaodEZCloudApp);
            t.Name = "EZ-Bit Library: syncDownload()";
            t.Start();

            base.OnAppearing();
        }

        void _timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // update the title's scale to make it look like it's spinning :)
                _lblTitle.ScaleTo(_lblTitle.Scale + .2, (uint)((System.Timers.Timer)sender).Interval);

                // make the downloading spin
                _lblDownloading.RotateXTo(_lblDownloading.RotationX + 360, 1000, Easing.Linear);

            });
        }

        /// <summary>
        /// Setting the flag stops the download loop at its next check; a read or web call already
        /// in progress still runs to completion.
        /// </summary>
        protected override void OnDisappearing()
        {
            // set the global indicator to stop
            _canceled = true;

            // stop the timer and dispose it
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Dispose();
                _timer = null;
            }

            base.OnDisappearing();
        }

        /// <summary>
        /// Private method to run on a seperate thread; the EZ-Cloud download
        /// </summary>
        void downlaodEZCloudApp()
        {
            try
            {
                Device.BeginInvokeOnMainThread(() => _lblDownloading.Text = string.Format("Downloading... ({0:###,###,###} Bytes)", _pd.FileSize));

                // form our webservice path
                var path = string.Format("{0}/WS/GetAppV2.aspx?authGuid={1}&fileId={2}", Common.GetRegistryEntry(Constants.RegistryKeys.CloudAddress, "https://admin.cloudservice.example"), WebUtility.UrlEncode(_authGuid), _pd.Id);

                // form our request
                var webRequest = System.Net.WebRequest.Create(path);

                // The buffer is sized from the stored file size, so the loop reads exactly that
                // many bytes and nothing beyond it.
                byte[] buffer = new byte[_pd.FileSize];

                // connect and send the request
                using (var resp = webRequest.GetResponse())
                {
                    using (var stream = resp.GetResponseStream())
                    {
                        // record how many bytes we've downloaded
                        int bytesRead = 0;

                        // loop if we haven't downloaded all the bytes yet
                        while (bytesRead < _pd.FileSize)
                        {
                            // On cancel the method returns before saving, so no partial project is
                            // written.
                            if (_canceled)
                                return;

                            // read from the stream a mximum of the buffer size at a time
                            int read = stream.Read(buffer, bytesRead, System.Math.Min((int)_pd.FileSize - bytesRead, 8192));
                            if (read == 0)
                                throw new System.IO.EndOfStreamException("Download ended before the expected file size was reached.");
                            bytesRead += read;

                            // Example: 4096 of 16384 bytes read gives 0.25, shown as 25%.
                            var percent = (double)bytesRead / _pd.FileSize;

                            // on the main thread, update the progress bar with the amount we have so far
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                _downloadPercent.Text = string.Format("{0:###}%", percent * 100);
                                _progressBar.Progress = percent;
                            });
                        }

                    }
                }
                #region Save

                // on the main thread, update the status text
                Device.BeginInvokeOnMainThread(() => _lblDownloading.Text = "Saving...");

                // The timer is disposed and set to null in OnDisappearing, so this line relies on
                // the page still being shown.
                _timer.Stop();

                ProjectStorageManager.Save(_pd, buffer);
                #endregion

                #region Servo Profiles
                // download the servo profiles
                using (WebService ws = new WebService())
                {
                    // on the main thread, update the status text
                    Device.BeginInvokeOnMainThread(() => _lblDownloading.Text = "Syncing Servo Profiles...");

                    // do the request and get a list of profiles
                    EZBuilderServoProfile[] profiles = ws.GetServoProfileListV2(_authGuid);

                    // Checked after the profile list call because that request cannot be
                    // interrupted.
                    if (_canceled)
                        return;

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        _downloadPercent.Text = string.Format("{0:###}%", 0);
                        _progressBar.Progress = 0;
                    });

                    // now request the servo profile xml for each of the profile's we're syncing
                    var count = 1;
                    foreach (var profile in profiles)
                    {
                        if (_canceled)
                            return;

                        // Count starts at 1, so the bar reaches 100% while the last profile is
                        // still downloading; with 4 profiles the first shows 25%.
                        var percent = (double)count / profiles.Length;

                        // on the main thread, update the progress bar with the amount we have so far
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            _lblDownloading.Text = string.Format("Syncing Servo Profile ({0})...", profile.Title);
                            _downloadPercent.Text = string.Format("{0:###}%", percent * 100);
                            _progressBar.Progress = percent;
                        });

                        // request the servo profile XML
                        var xml = ws.GetServoProfileV2(_authGuid, profile.ID);

                        // save it locally
                        ServoProfileStorageManager.Save(xml, profile);

                        count++;
                    }
                }
                #endregion

                // done!
                Device.BeginInvokeOnMainThread(() =>
                {
                    // disable cancel
                    _btnCancel.IsEnabled = false;

                    _lblDownloading.Text = "Done!";
                });

                // set global indicator to load the EZ-Cloud App
                FormMainMenu._ActionType = FormMainMenu.ActionTypesEnum.LoadProject;
                FormMainMenu._FileId = _pd.Id;

                // pop back home; and we're heading to the interface
                Device.BeginInvokeOnMainThread(async () => { 
                    await FormMainMenu._NavigationPage.PopToRootAsync();
                });
            }
            catch (Exception ex)
            {
                // The full exception, not just its message, is shown to the user.
                Device.BeginInvokeOnMainThread(() => _lblDownloading.Text = string.Format("Error Downloading: {0}", ex));

                TALBERELManager.Log("Error downloading app: {0}", ex);
            }
        }

        async void Cancel_Clicked(object sender, EventArgs e)
        {
            _canceled = true;

            await this.Navigation.PopAsync();
        }
    }
}
