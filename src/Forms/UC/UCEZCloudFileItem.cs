/*
 * Builds a card for one stored project. A title bar holds the filename and a Details button. Below
 * it sit a framed thumbnail and the description. Clicking either the Details button or the
 * thumbnail plays a zoom-and-fade on the thumbnail, then pushes a details page for the same
 * project.
 */
using ARC.Forms.UIHelpers;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ARC.Forms.UC
{
    public class UCEZCloudFileItem : StackLayout
    {
        /// <summary>
        /// Project shown by this card and handed to the details page.
        /// </summary>
        public ProjectStorageManager.ProjectStorageDetails _pd = null;
        ImageButton _img = null;

        public UCEZCloudFileItem(ProjectStorageManager.ProjectStorageDetails pd)
        {
            _pd = pd;

            BackgroundColor = Color.FromHex("442E5F");
            Orientation = StackOrientation.Vertical;
            Padding = new Thickness(0, 0, 0, 20);

            StackLayout titleStack = new StackLayout();
            titleStack.BackgroundColor = Color.FromHex("333333");
            titleStack.Orientation = StackOrientation.Horizontal;
            // Left padding of 10 keeps the title text off the card edge; spacing 0 lets the
            // Details button sit flush against the title.
            titleStack.Padding = new Thickness(10, 0, 0, 0);
            titleStack.Spacing = 0;
            this.Children.Add(titleStack);


            Label lblTitle = new Label();
            lblTitle.FontAttributes = FontAttributes.Bold;
            lblTitle.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            lblTitle.TextColor = Color.White;
            lblTitle.Text = pd.Filename;
            lblTitle.HorizontalOptions = LayoutOptions.FillAndExpand;
            lblTitle.VerticalOptions = LayoutOptions.CenterAndExpand;
            titleStack.Children.Add(lblTitle);

            Button btnDetails = new Button();
            btnDetails.Text = "  Details  ";
            btnDetails.HorizontalOptions = LayoutOptions.End;
            btnDetails.Clicked += btnDetails_Clicked;
            btnDetails.BorderWidth = 0;
            btnDetails.TextColor = Color.White;
            btnDetails.CornerRadius = 0;
            btnDetails.BackgroundColor = Color.FromHex("CE3991");

            titleStack.Children.Add(btnDetails);

            StackLayout mainStack = new StackLayout();
            mainStack.Orientation = StackOrientation.Horizontal;
            Frame frm = new Frame();
            frm.HasShadow = true;
            frm.BorderColor = Color.Black;
            _img = new ImageButton();
            _img.WidthRequest = 100;
            _img.HeightRequest = 60;
            _img.Aspect = Aspect.AspectFill;
            // The thumbnail bytes are wrapped in a new MemoryStream each time the image loads.
            _img.Source = ImageSource.FromStream(() => new MemoryStream(pd.ThumbImage));
            // Clicking the thumbnail does the same as the Details button.
            _img.Clicked += btnDetails_Clicked;
            frm.Content = _img;
            mainStack.Children.Add(frm);
            Children.Add(mainStack);

            StackLayout infoStack = new StackLayout();
            infoStack.Padding = new Thickness(10, 0, 0, 0);
            infoStack.Orientation = StackOrientation.Vertical;
            mainStack.Children.Add(infoStack);

            // The description sits to the right of the thumbnail because infoStack is added to the
            // horizontal mainStack.
            UIHelpers.UILabel lblDescription = new UIHelpers.UILabel(_pd.Description, NamedSize.Default);
            infoStack.Children.Add(lblDescription);
        }

        /// <summary>
        /// Scales the thumbnail to ten times its size while fading it out, both over 250 ms in
        /// parallel, then pushes the details page. Once the push completes, scale and opacity are
        /// reset, so the card looks normal when the user navigates back.
        /// </summary>
        async void btnDetails_Clicked(object sender, EventArgs e)
        {
            await Task.WhenAll(_img.ScaleTo(10, 250),
                _img.FadeTo(0, 250));

            FormEZCloudFileDetails frm = new FormEZCloudFileDetails(_pd, true);
            await Navigation.PushAsync(frm);

            _img.Scale = 1;
            _img.Opacity = 1;
        }
    }
}
