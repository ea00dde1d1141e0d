/*
 * Shows a page with a back button row and a web view that loads the given address and fills the
 * space below the row.
 */
using System;

using Xamarin.Forms;

namespace ARC.Forms
{
    public partial class FormWebView : FormMaster
    {
        private UIHelpers.UIButtonLabelRow _btnBack;

        public FormWebView(string httpsurl)
        {
            mainLayout.VerticalOptions = LayoutOptions.Fill;
            mainLayout.HorizontalOptions = LayoutOptions.Fill;

            // The label shows "Loading..." until the first navigation finishes.
            _btnBack = new UIHelpers.UIButtonLabelRow("Back", "Loading...");
            _btnBack.HorizontalOptions = LayoutOptions.Start;
            _btnBack.Button1.Clicked += btnBack_Clicked;
            mainLayout.Children.Add(_btnBack);

            WebView wv = new WebView();
            wv.Navigating += wv_Navigating;
            wv.Navigated += wv_Navigated;

            wv.HorizontalOptions = LayoutOptions.FillAndExpand;
            wv.VerticalOptions = LayoutOptions.FillAndExpand;

            wv.Source = new UrlWebViewSource() { Url = httpsurl };


            mainLayout.Children.Add(wv);

            this.Content = mainLayout;
        }



        void wv_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // Hides the loading text once a page has loaded; nothing here shows it again on later
            // navigations.
            _btnBack.Label.IsVisible = false;
        }

        void wv_Navigating(object sender, WebNavigatingEventArgs e)
        {
      
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        void btnBack_Clicked(object sender, EventArgs e)
        {
            this.Navigation.PopAsync();
        }
    }
}
