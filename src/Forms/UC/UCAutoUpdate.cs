/*
 * Shows one row per cloud file (bold name, status text, hidden progress bar) and brings the local
 * copy up to date when the server's copy is newer. The constructor sends an asynchronous file-info
 * request. Its completion handler either finishes at once or fills PSD and starts a worker thread
 * that downloads the file into memory and saves it. Setting _ws to null in Dispose acts as a
 * shared stop flag, which both the handler and the worker check. IsComplete and OnCompleted report
 * the end of each path except the early return that follows a Dispose.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace ARC.Forms.UC
{
    public class UCAutoUpdate : StackLayout
    {
        /// <summary>
        /// Set to true on the skip, no-update and download paths. The download path sets it from
        /// the worker thread, after success or after a caught failure.
        /// </summary>
        public bool IsComplete = false;
        public int FileId = -1;
        public DateTime LastUpdated;
        /// <summary>
        /// Stays null until the server reports a newer file. The worker reads FileSize from it, so
        /// it must be set before the thread starts.
        /// </summary>
        public ProjectStorageManager.ProjectStorageDetails PSD = null;

        public delegate void OnCompletedHandler(UCAutoUpdate sender);
        public event OnCompletedHandler OnCompleted;

        /// <summary>
        /// Set to null by Dispose. Both the completion handler and the download loop treat null as
        /// "stop".
        /// </summary>
        ARC.valratia_apps.WebService _ws = null;
        
        string _authGuid = string.Empty;
        ARC.Forms.UIHelpers.UILabel _lblStatus=null;
        /// <summary>
        /// Passed as the user-state token of the async request, so CancelAsync in Dispose targets
        /// that same call.
        /// </summary>
        object _downloadObj = new object();

        Xamarin.Forms.ProgressBar _progressBar = null;

        public UCAutoUpdate(int fileId,string fileName,DateTime lastUpdated)
        {
            FileId = fileId;
            LastUpdated = lastUpdated;

            Orientation = Xamarin.Forms.StackOrientation.Horizontal;
            HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;

            Xamarin.Forms.Label lblLabel = new ARC.Forms.UIHelpers.UILabel(fileName + " - ",Xamarin.Forms.NamedSize.Medium);
            lblLabel.FontAttributes = Xamarin.Forms.FontAttributes.Bold;
            Children.Add(lblLabel);

            _lblStatus = new ARC.Forms.UIHelpers.UILabel("Checking Last Update...",Xamarin.Forms.NamedSize.Small);
            _lblStatus.VerticalOptions = Xamarin.Forms.LayoutOptions.Center;
            Children.Add(_lblStatus);

            _progressBar = new Xamarin.Forms.ProgressBar();
            _progressBar.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
            _progressBar.IsVisible = false;

            Children.Add(_progressBar);

            // The auth token comes from the registry, with an empty string as the fallback. The
            // download URL reuses it later.
            _authGuid = Common.GetRegistryEntry(Constants.RegistryKeys.WebserviceAuthGuid, string.Empty);
            _ws = new valratia_apps.WebService();
            _ws.GetEZBuilderFileInfoV4Completed += _ws_GetEZBuilderFileInfoV4Completed;
            // The handler is attached before the request starts, so the completion cannot be
            // missed.
            _ws.GetEZBuilderFileInfoV4Async(_authGuid, fileId, _downloadObj);
        }

        public void Dispose()
        {
            if (_ws != null)
            {
                _ws.CancelAsync(_downloadObj);
                _ws.Dispose();
                _ws = null;
            }
        }

        /// <summary>
        /// Runs when the file-info call finishes. Label updates go through BeginInvokeOnMainThread
        /// because this handler is not guaranteed to run on the UI thread.
        /// </summary>
        void _ws_GetEZBuilderFileInfoV4Completed(object sender, valratia_apps.GetEZBuilderFileInfoV4CompletedEventArgs e)
        {
            try
            {
                // A Dispose, a service error or a cancellation all end as "Skipped!" and still
                // report completion.
                if (_ws == null || e.Error != null || e.Cancelled)
                {
                    Device.BeginInvokeOnMainThread(() => { _lblStatus.Text = "Skipped!"; });
                    IsComplete = true;

                    OnCompleted?.Invoke(this);
                    return;
                }

                // The download happens only if the server timestamp is strictly later. Equal
                // timestamps count as up to date.
                if (e.Result.ModifiedDateTime > LastUpdated)
                {
                    PSD = new ProjectStorageManager.ProjectStorageDetails(e.Result);
                    Device.BeginInvokeOnMainThread(() => 
                    {
                        _lblStatus.TextColor = Color.Green;
                        _lblStatus.Text = "Updating...";
                        _progressBar.IsVisible = true;
                        _progressBar.Progress = 0;
                    });

                    // The blocking download runs on a separate thread so the UI stays responsive.
                    // PSD has already been assigned above.
                    System.Threading.Thread th = new System.Threading.Thread(downlaodEZCloudApp);
                    th.Name = "EZ-Bit Library: syncDownload " + FileId.ToString();
                    th.Start();
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() => { _lblStatus.Text = "Does not need update"; });
                    IsComplete = true;
                    OnCompleted?.Invoke(this);
                }
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(() => { _lblStatus.Text = ex.Message; });
                TALBERELManager.Log("Error getting app details. If problem continues, notify on the forum at https://tortarex.com {0}", ex);
            }
        }

        /// <summary>
        /// Reads the whole file into a buffer sized to PSD.FileSize, updates the progress bar after
        /// each chunk, then saves through ProjectStorageManager. OnCompleted is raised on this
        /// worker thread, so subscribers run there too.
        /// </summary>
        void downlaodEZCloudApp()
        {
            try
            {
                // If the registry has no cloud address, a built-in default is used. The auth token
                // is URL-encoded because it goes into the query string.
                string url = string.Format("{0}/WS/GetAppV2.aspx?authGuid={1}&fileId={2}", Common.GetRegistryEntry(Constants.RegistryKeys.CloudAddress, "https://admin.tortarex.com"),
                    System.Net.WebUtility.UrlEncode(_authGuid), FileId);

                System.Net.WebRequest request = System.Net.WebRequest.Create(url);
                byte[] buffer = new byte[PSD.FileSize];

                using (System.Net.WebResponse response = request.GetResponse())
                {
                    using (System.IO.Stream stream = response.GetResponseStream())
                    {
                        int offset = 0;
                        while (offset < PSD.FileSize)
                        {
                            // A Dispose stops the loop between chunks. The return here leaves
                            // IsComplete false and raises no OnCompleted.
                            if (_ws == null)
                                return;

                            // Each read asks for at most 8192 bytes and never past the expected
                            // size. For FileSize 20000 the reads are 8192, 8192 and then 3616.
                            int read = stream.Read(buffer, offset, Math.Min((int)PSD.FileSize - offset, 8192));
                            // A stream that ends early throws here. The catch below turns that
                            // into a status message and a log entry.
                            if (read == 0)
                                throw new System.IO.EndOfStreamException("Download ended before the expected file size was reached.");
                            offset += read;
                            // Example: after the first 8192 of 20000 bytes, percent is 0.4096. It
                            // is declared inside the loop, so each queued UI update keeps its own
                            // value.
                            double percent = (double)offset / (double)PSD.FileSize;

                            Device.BeginInvokeOnMainThread(() => {
                                _progressBar.Progress = percent;
                            });
                        }
                    }
                }
                Device.BeginInvokeOnMainThread(() => { _lblStatus.Text = "Saving..."; });

                ProjectStorageManager.Save(PSD, buffer);
                Device.BeginInvokeOnMainThread(() =>
                {
                    _lblStatus.TextColor = Color.Blue;
                    _lblStatus.Text = "Updated!"; _progressBar.IsVisible = false;
                });
            }
            catch (Exception ex)
            {
               
                Device.BeginInvokeOnMainThread(() => { _lblStatus.Text = ex.Message; });
                TALBERELManager.Log("Error downloading app. If problem continues, notify on the forum at https://tortarex.com {0}", ex);
            }

            // Reached after a successful save or a caught failure, so callers are told the item is
            // finished either way.
            IsComplete = true;
            OnCompleted?.Invoke(this);
        }        

    }
}
