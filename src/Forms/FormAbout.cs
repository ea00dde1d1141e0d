/*
 * Builds a static page with a bold title that carries the app version, followed by a vertical
 * column of buttons. Each button opens an external web page through the shared browser helper when
 * tapped. Nothing is loaded or refreshed on appearing, because all content is created once in the
 * constructor and handed to the scroll area provided by the inherited menu frame.
 */
using ARC.Forms.UIHelpers;
using Xamarin.Forms;

namespace ARC.Forms
{
    public class FormAbout : FormMainMenuFrame
    {
        /// <summary>
        /// Passing About to the base frame identifies this page as the About entry of the main menu
        /// frame.
        /// </summary>
        public FormAbout() : base(SelectedPageEnum.About)
        {
            var mainLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 0, 0)
            };

            // The version comes from the static constant on FormMainMenu, so the title always
            // matches the running build's value.
            var lblTitle = new UILabel("About ARC v" + FormMainMenu._VERSION);
            lblTitle.FontAttributes = FontAttributes.Bold;
            lblTitle.TextColor = Color.Black;
            mainLayout.Children.Add(lblTitle);

            var btnWebsite = new UIButton("Tortarex.com");
            // Each handler is an anonymous delegate that captures nothing, so taps simply hand a
            // fixed address to the helper.
            btnWebsite.Clicked += delegate { Common.OpenWebBrowserTo("https://tortarex.com"); };
            mainLayout.Children.Add(btnWebsite);

            var btnTutorials = new UIButton("Tutorials");
            btnTutorials.Clicked += delegate { Common.OpenWebBrowserTo("https://tortarex.com/Community/Tutorials"); };
            mainLayout.Children.Add(btnTutorials);

            var btnForum = new UIButton("  Community Forum  ");
            btnForum.Clicked += delegate { Common.OpenWebBrowserTo("https://tortarex.com/Community"); };
            mainLayout.Children.Add(btnForum);

            var btnVideos = new UIButton("Videos");
            btnVideos.Clicked += delegate { Common.OpenWebBrowserTo("https://www.youtube.com/tortarex"); };
            mainLayout.Children.Add(btnVideos);

            var btnNews = new UIButton("News");
            btnNews.Clicked += delegate { Common.OpenWebBrowserTo("https://tortarex.com/About/News"); };
            mainLayout.Children.Add(btnNews);



            // The column goes into the scroll container supplied by the base frame instead of
            // replacing the page Content.
            ScrollViewContent.Content = mainLayout;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        
    }
}
