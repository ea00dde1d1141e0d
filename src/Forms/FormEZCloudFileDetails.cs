using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Xamarin.Forms;
using ARC.valratia_apps;
using ARC.Forms.UIHelpers;
using ARC.Forms.UC;
using Color = Xamarin.Forms.Color;


#pragma warning disable 219

namespace ARC.Forms {
    /// <summary>
    /// Responsible for showing a panel that has the EZ-Cloud info of a single project. This form also has buttons for the actions of uninstalling or downloading and opening.
    /// This page uses the parcelable info object between pages to transition. The _pd object. This is basically a bundle over activity management in android and how a page
    /// can be transient.
    /// The FormEZCloudFileDetails handles invoking actions through a message object too. A message is responsible for doing the specified action when the FormEZCloudFileDetails page
    /// method is called.
    /// </summary>
    public class FormEZCloudFileDetails : FormMainMenuFrame {
        /// <summary>
        /// The parcelable object that has all the data in it about the project
        /// </summary>
        private ProjectStorageManager.ProjectStorageDetails _pd;

        /// <summary>
        /// Wiggle effect
        /// </summary>
        private Random _random = new Random();

        /// <summary>
        /// Constructor sets up the layout so we can populate it
        /// </summary>
        /// <param name="pd">The parcelable object we're using to show the details</param>
        /// <param name="showDownloadOpen">If true, we show the download and open button</param>
        public FormEZCloudFileDetails(ProjectStorageManager.ProjectStorageDetails pd, bool showDownloadOpen) : base(FormMainMenuFrame._LastSelectedPage) {
            // Kept for the button handlers, which pass the same details to the delete and download
            // pages or use its Id to open.
            _pd = pd;
            StackLayout stackMessage = new StackLayout{Padding = new Thickness(0), Orientation = StackOrientation.Vertical};
            // -------------------------------------------- Create Button row
            UIButtonButtonButtonRow buttonRow = new UIButtonButtonButtonRow(" Back ", "Uninstall", string.Empty);
            // Button2 keeps its default text colour while Button1 and Button3 are set to white.
            buttonRow.BackgroundColor = Color.FromHex("CE3991");
            buttonRow.Button1.TextColor = Color.White;
            buttonRow.Button1.BackgroundColor = Color.Transparent;
            buttonRow.Button2.BackgroundColor = Color.Transparent;
            buttonRow.Button3.TextColor = Color.White;
            buttonRow.Button3.BackgroundColor = Color.Transparent;

            // Button3 serves two actions chosen by IsRemote; ButtonDownloadOpen_Clicked makes the
            // same IsRemote test, so the label and the action stay in step.
            if (showDownloadOpen) {
                if (pd.IsRemote) {
                    buttonRow.Button3.Text = "Download & Install";
                } else {
                    buttonRow.Button3.Text = "  Open  ";
                }
            } else {
                buttonRow.Button3.IsVisible = false;
            }

            // Uninstall is only offered for locally installed projects; remote entries have
            // nothing on the device to remove.
            if (!pd.IsRemote) {
                buttonRow.Button2.IsVisible = true;
            } else {
                buttonRow.Button2.IsVisible = false;
            }

            buttonRow.Button1.Clicked += Back_OnButton1Click;
            buttonRow.Button2.Clicked += Uninstall_OnButton2Click;
            buttonRow.Button3.Clicked += ButtonDownloadOpen_Clicked;

            // Add the buttons to the layout
            stackMessage.Children.Add(buttonRow);

            // --------------------------------------------- Stack to hold image, name and username
            StackLayout stackLayoutDeets = new StackLayout{Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Start, Padding = new Thickness(0, 10, 0, 10), BackgroundColor = Color.Transparent};
            stackMessage.Children.Add(stackLayoutDeets);

            // Add project image
            var image = new ImageButton();
            image.HorizontalOptions = LayoutOptions.Start;
            image.VerticalOptions = LayoutOptions.Start;
            image.Aspect = Aspect.AspectFit;
            image.WidthRequest = 80;
            image.HeightRequest = 60;
            image.Clicked += Img_Clicked;
            // The factory makes a new stream over ThumbImage each time the image is loaded, so the
            // source can be read more than once.
            image.Source = ImageSource.FromStream(() => new MemoryStream(pd.ThumbImage));
            stackLayoutDeets.Children.Add(image);
            // ---------------- Stack to add name and username
            var stackName = new StackLayout {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(10, 0, 0, 0),
                BackgroundColor = Color.Transparent
            };
            stackLayoutDeets.Children.Add(stackName);
            var labelProjectName = new UILabel(pd.Filename) {FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Start};
            stackName.Children.Add(labelProjectName);
            var labelProjectUser = new UILabelLabelRow("By ", pd.OwnerUsername);
            labelProjectUser.LabelTitle.FontAttributes = FontAttributes.None;
            stackName.Children.Add(labelProjectUser);

            // ------------------------------- Description of project
            var labelDescription = new UILabel(pd.Description, NamedSize.Body);
            stackMessage.Children.Add(labelDescription);

            // Space the above from the below (square corners of UILabelLabel rows)
            stackMessage.Padding = new Thickness(0, 0, 0, 10);

            // ---------------------- Created information
            var upiCreatedDate = new UILabelLabelRow("Created:", pd.CreatedDateTime.ToString());
            stackMessage.Children.Add(upiCreatedDate);
            stackMessage.Children.Add(new BoxView {HeightRequest = 1, Color = Constants.COLOR_SEPERATOR});

            // --------------------- Modified information
            var upiModifiedDate = new UILabelLabelRow("Modified:", pd.ModifiedDateTime.ToString());
            stackMessage.Children.Add(upiModifiedDate);
            stackMessage.Children.Add(new BoxView {HeightRequest = 1, Color = Constants.COLOR_SEPERATOR});

            // ---------------------- Download count information (only show if remote file)
            if (pd.IsRemote) {
                var upiDownloadCount = new UILabelLabelRow("Download Count:", pd.DownloadCnt.ToString());
                stackMessage.Children.Add(upiDownloadCount);
                stackMessage.Children.Add(new BoxView {HeightRequest = 1, Color = Constants.COLOR_SEPERATOR});
            }

            // --------------------- Filesize information
            var upiFileSize = new UILabelLabelRow("File Size:", $"{pd.FileSize:###,###} Bytes");
            stackMessage.Children.Add(upiFileSize);
            stackMessage.Children.Add(new BoxView {HeightRequest = 1, Color = Constants.COLOR_SEPERATOR});
            // ----------------- Certified
            var upiCertified = new UILabelLabelRow("Certified:", pd.IsCertified.ToString());
            stackMessage.Children.Add(upiCertified);
            stackMessage.Children.Add(new BoxView {HeightRequest = 1, Color = Constants.COLOR_SEPERATOR});
            // ---------------- Mobile
            var upiMobile = new UILabelLabelRow("Optimized for mobile:", pd.IsMobileOptimized.ToString());
            stackMessage.Children.Add(upiMobile);
            stackMessage.Children.Add(new BoxView {HeightRequest = 1, Color = Constants.COLOR_SEPERATOR});
            // ---------------- IsPublic
            var upiPublic = new UILabelLabelRow("Is Public:", pd.IsPublic.ToString());
            stackMessage.Children.Add(upiPublic);
            stackMessage.Children.Add(new BoxView {HeightRequest = 1, Color = Constants.COLOR_SEPERATOR});
            // ---------------------- Revolution robot
            var upiRevolution = new UILabelLabelRow("Revolution Robot:", pd.IsRevolution.ToString());
            stackMessage.Children.Add(upiRevolution);

            // Show contents in scrollview contents
            ScrollViewContent.Content = stackMessage;
        }

        protected override void OnDisappearing() {
            base.OnDisappearing();
        }
#region OnClickEvents
        /// <summary>
        /// The back button event handler so we can go back to the previous page.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Back_OnButton1Click(object sender, EventArgs e) {
            Navigation.PopAsync();
        }
        /// <summary>
        /// Easter egg - let's wiggle when the user clicks the picture of the app
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Img_Clicked(object sender, EventArgs e) {
            ImageButton img = (ImageButton) sender;

            // Random.Next has an exclusive upper bound, so 1 to 4 yields only 1, 2 or 3, one per
            // case below.
            var selection = _random.Next(1, 4);
            switch (selection) {
                case 1:
                    await img.RotateXTo(img.RotationX + 360, 500);
                    break;
                case 2:
                    await img.RotateYTo(img.RotationY + 360, 500);
                    break;
                case 3:
                    // Multiplying scale by -1 mirrors the image; a second click returns it to its
                    // normal scale.
                    await img.ScaleTo(img.Scale * -1, 500);
                    break;
            }
        }

        /// <summary>
        /// Goes to another page that will ask for confirmation to uninstall. If not confirmed, will return to this page.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Uninstall_OnButton2Click(object sender, EventArgs e) {
            // The details object is passed on so the delete page acts on the same project this
            // page shows.
            Navigation.PushAsync(new FormEZCloudDelete(_pd));
        }

        /// <summary>
        /// This method is called when the download open button is pressed. This is for public pages and is responsible for handling a worker method, message passing and lifetime management of the message, the lifetime of the worker method and going back to the root of the public apps page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void ButtonDownloadOpen_Clicked(object sender, EventArgs e) {
            UIButton button = (UIButton)sender;

            /*
             * Activity pattern
             * 
             * 1. If we're remote, this method will be responsible for sending the file details to a worker download page to do its stuff.
             * 2. If local, we're responsible for passing a load project message and telling main menu navigation page to pop to root with the CCC worker doing the work of loading
             */
            if (_pd.IsRemote) {
                // Start download process
                await Navigation.PushAsync(new FormEZCloudDownload(_pd));
            } else {
                // Open project
                FormMainMenu._ActionType = FormMainMenu.ActionTypesEnum.LoadProject;
                // Opening works by setting static fields on FormMainMenu and popping to the root;
                // the root page reads _ActionType and _FileId, so both must be set before
                // PopToRootAsync.
                FormMainMenu._FileId = _pd.Id;
                await FormMainMenu._NavigationPage.PopToRootAsync();
            }
        }
#endregion
    }
}
