using System;
using System.Collections.Generic;
using Xamarin.Forms;
using ARC.valratia_apps;
using ARC.Forms.UIHelpers;
using ARC.Forms.UC;


#pragma warning disable 219

namespace ARC.Forms {
    /// <summary>
    /// Installed existing apps menu page.
    /// Show a list view that contains Xamarin frame views to make a list of installed apps.
    /// All local items are already items in the context folder.
    /// This will enumerate through the folder for the TALBEREL_* folders, and load the images and text.
    /// If the item is clicked (this is handled in the ucezfileitem), then we will load the selected project by opening it.
    /// </summary>
    public class FormEZCloudLocal : FormMainMenuFrame {
        /// <summary>
        /// The middle stack layout that holds the menu items.
        /// We add uifile item views to this view. That will build out the list.
        /// </summary>
        private StackLayout _stackApps;

        /// <summary>
        /// This constructor will build the menu UI. The _stackApps is created in this.
        /// </summary>
        public FormEZCloudLocal() : base(SelectedPageEnum.Installed_Apps) {
            StackLayout stackMessage = new StackLayout{Orientation = StackOrientation.Vertical, Padding = new Thickness(0)};
            // Stack to hold the apps
            _stackApps = new StackLayout();
            _stackApps.Orientation = StackOrientation.Vertical;
            stackMessage.Children.Add(_stackApps);

            // Add final stackmessage to scroll view
            ScrollViewContent.Content = stackMessage;
        }

        /// <summary>
        /// This will handle making the list of menu items.
        /// This view is added when the module is shown through xamarin. This method populates the list of menu items. It will get them through the ProjectStorageManager by getting all the folder project IDs. From there it will load the folder files that describe the project details, and create a UC that reads these details.
        /// </summary>
        protected override void OnAppearing() {
            // Clear out list of installed
            try {
                // Cleared on every appearance so returning to this page rebuilds the list instead
                // of appending a second copy of each item.
                _stackApps.Children.Clear();
                int[] ids = ProjectStorageManager.GetAllProjectIDs();
                // An empty array shows a single label in place of the list; the loop below is
                // skipped.
                if (ids.Length == 0) {
                    // Error, no installed apps
                    UILabel label = new UILabel("There are no robot apps installed");
                    _stackApps.Children.Add(label);
                } else {
                    foreach (int id in ids) {
                        // Details are read per ID, so one failing folder throws into the catch
                        // below and stops the rest of the list from loading.
                        ProjectStorageManager.ProjectStorageDetails pd = ProjectStorageManager.GetDetails(id);
                        UCEZCloudFileItem viewItem = new UCEZCloudFileItem(pd);
                        _stackApps.Children.Add(viewItem);
                    }
                }
            } catch (Exception ex) {
                // The exception text is shown in the list itself, after any items already added
                // before the failure.
                _stackApps.Children.Add(new UILabel("Error loading project list. " + ex, NamedSize.Medium));
            }
            base.OnAppearing();
        }

        protected override void OnDisappearing() {
            // Dropping the child views on leaving keeps nothing stale when OnAppearing rebuilds
            // them.
            _stackApps.Children.Clear();
            base.OnDisappearing();
        }

#region OnClickEvents
        /// <summary>
        /// Cancel clicked event. Go back to previous form.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Clicked(object sender, EventArgs e) {
            Navigation.PopAsync();
        }
#endregion

    }
}
