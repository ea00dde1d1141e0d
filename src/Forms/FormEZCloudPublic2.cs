/*
 * Runs one public-app search and lists the results. On appearing it requests the Ids of files
 * matching SearchDetails, sorted by downloads in descending order. It then sends one info request
 * per Id, each with its own state token kept for cancellation. Each info completion lowers a
 * remaining count and, on the UI thread, adds a file item and updates the status label.
 * Disappearing cancels all pending calls, disposes the service and clears the list, so the search
 * runs again on the next appearance.
 */
using System;
using Xamarin.Forms;

using System.Collections.Generic;

using ARC.Forms.UC;
using ARC.valratia_apps;
using Android.OS;
using ARC.Forms.UIHelpers;

namespace ARC.Forms
{
    public class FormEZCloudPublic2 : FormMainMenuFrame
    {
        /// <summary>
        /// Filter values passed in from FormEZCloudPublic1. A -1 in CategoryId or CustomerId comes
        /// from the "All" or "Anyone" picker entry.
        /// </summary>
        public class SearchDetails
        {
            public int CategoryId;
            public int CustomerId;
            public string SearchText;

            public bool IsCertified;
            public bool IsRevolution;
            public bool IsMobile;
        }

        private valratia_apps.WebService _ws;
        /// <summary>
        /// Set to the number of Ids returned, then lowered by one on each info completion.
        /// </summary>
        private int _itemsLeftToDownload;
        private bool _detailErrorShown;

        private UILabel _lblStatus;
        private StackLayout _stackApps;

        private SearchDetails _searchDetails;
        private string _authGuid = String.Empty;

        private object _stateList = new Object();

        private List<object> _stateInfos = new List<object>();

        public FormEZCloudPublic2(SearchDetails searchDetails) : base(SelectedPageEnum.Public_Apps)
        {
            _searchDetails = searchDetails;

            StackLayout mainLayout = new StackLayout();
            mainLayout.Padding = new Thickness(0);
            mainLayout.Orientation = StackOrientation.Vertical;

            _lblStatus = new UILabel("Initializing...", NamedSize.Medium);
            mainLayout.Children.Add(_lblStatus);

            _stackApps = new StackLayout();
            _stackApps.Orientation = StackOrientation.Vertical;
            mainLayout.Children.Add(_stackApps);

            ScrollViewContent.Content = mainLayout;
        }

        protected override void OnAppearing()
        {
            // A live service means a search is already running for this appearance, so nothing is
            // restarted and base.OnAppearing is skipped.
            if (_ws != null)
            {
                return;
            }

            _ws = new WebService();
            _detailErrorShown = false;

            _ws.GetEZBuilderFileListV4Completed += _ws_GetEZBuilderFileListV4Completed;
            _ws.GetEZBuilderFileInfoV4Completed += _ws_GetEZBuilderFileInfoV4Completed;

            _authGuid = Common.GetRegistryEntry(Constants.RegistryKeys.WebserviceAuthGuid, String.Empty);

            _stackApps.Children.Clear();
            _lblStatus.IsVisible = true;
            _lblStatus.Text = "Loading Results...";
            // The single category is wrapped in a one-element array for this call.
            _ws.GetEZBuilderFileListV4Async(_authGuid, new int[1]{_searchDetails.CategoryId}, true, valratia_apps.FileSortTypeEnum.Downloads, valratia_apps.FileSortDirectionEnum.Descending, _searchDetails.CustomerId, _searchDetails.SearchText, _searchDetails.IsCertified, _searchDetails.IsRevolution, _searchDetails.IsMobile, _stateList);

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            if (_ws != null)
            {
                foreach (var s in _stateInfos)
                {
                    _ws.CancelAsync(s);
                }
                _stateInfos.Clear();

                _ws.CancelAsync(_stateList);

                _ws.Dispose();
                _ws = null;
            }

            _stackApps.Children.Clear();

            base.OnDisappearing();
        }

        private void _ws_GetEZBuilderFileListV4Completed(object sender, GetEZBuilderFileListV4CompletedEventArgs e)
        {
            if (_ws == null)
            {
                return;
            }

            if (e.Error != null)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("File List Error", e.Error.Message, "Ok");
                    await Navigation.PopAsync();
                });
                return;
            }

            if (e.Cancelled)
            {
                return;
            }

            // Five returned Ids, for example, set the count to 5. An empty result instead shows
            // the no-match message and sends no info requests.
            _itemsLeftToDownload = e.Result.Length;

            if (e.Result.Length == 0)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    _lblStatus.Text = "No apps match your search criteria.";
                });
                return;
            }

            foreach (int id in e.Result)
            {
                Object s = new Object();
                // Each request gets a new state object so that OnDisappearing can cancel it on its
                // own.
                _ws.GetEZBuilderFileInfoV4Async(_authGuid, id, s);
                _stateInfos.Add(s);
            }
        }

        private void _ws_GetEZBuilderFileInfoV4Completed(object sender, GetEZBuilderFileInfoV4CompletedEventArgs e)
        {
            // Lowered before any early return, so errors and cancellations also count toward zero.
            _itemsLeftToDownload--;

            if (_ws == null)
            {
                return;
            }

            if (e.Error != null)
            {
                TALBERELManager.Log("GetEZBuilderFileInfoV4Completed: {0}", e);

                // Only the first failed info request shows an alert and pops the page; later
                // failures are only logged.
                if (_detailErrorShown)
                {
                    return;
                }
                _detailErrorShown = true;

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert(e.Error.Message, "Error, check application log", "Ok");
                    await Navigation.PopAsync();
                });
                return;
            }

            if (e.Cancelled)
            {
                return;
            }


            if (_stackApps == null)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                // Items are added in the order the responses arrive, which need not match the
                // order of the Id list.
                UCEZCloudFileItem fileItem = new UCEZCloudFileItem(new ProjectStorageManager.ProjectStorageDetails(e.Result));
                _stackApps.Children.Add(fileItem);

                // The count is read when this UI callback runs, not when it was lowered. With
                // three Ids answered one at a time, the label shows 2, then 1, and at 0 it is
                // hidden.
                _lblStatus.Text = String.Format("Loading Results... ({0} items remaining)", _itemsLeftToDownload);
                if (_itemsLeftToDownload == 0)
                {
                    _lblStatus.IsVisible = false;
                }
            });
        }
    }
}
