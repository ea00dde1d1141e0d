/*
 * Placeholder page for a configured control that has no mobile view. It shows the form's title, a
 * Back button that pops the page, a notice, a blank spacer line, and the form's name and type.
 */
using System;
using ARC.Forms.UIHelpers;
using Xamarin.Forms;

namespace ARC.Forms
{
    public class FormNotImplemented : FormMaster
    {
        private Config.ConfigurationFormV2 _cf;

        public FormNotImplemented(Config.ConfigurationFormV2 cf)
        {
            // The form is kept in a field as well as used for the labels below.
            _cf = cf;

            
            var lblTitle = new UILabel(_cf.Title, NamedSize.Large);
            lblTitle.FontAttributes = FontAttributes.Bold;
            lblTitle.HorizontalOptions = LayoutOptions.CenterAndExpand;
            mainLayout.Children.Add(lblTitle);

            var btnBack = new UIButton("Back");
            btnBack.HorizontalOptions = LayoutOptions.Start;
            btnBack.Clicked += btnBack_Clicked;
            mainLayout.Children.Add(btnBack);

            var b = new UILabel("This control has not been implemented in mobile, yet");
            mainLayout.Children.Add(b);

            // An empty label leaves a blank line between the notice and the details.
            mainLayout.Children.Add(new UILabel(string.Empty));

            mainLayout.Children.Add(new UILabel("Name: " + _cf.Title));
            // FormType is shown as text through ToString.
            mainLayout.Children.Add(new UILabel("Type: " + _cf.FormType.ToString()));

            var scrollView = new ScrollView();
            scrollView.Content = mainLayout;
            Content = scrollView;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private void btnBack_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
    }
}
