/*
 * Shows the terms of use as bulleted labels, with agree and disagree buttons, inside a scroll
 * view. The choice is written to the AgreeTermsOfUseV4 registry entry. Agreeing stores true and
 * pops the page; disagreeing stores false and ends the process.
 */
using System;
using Xamarin.Forms;
using ARC.Forms.UIHelpers;

namespace ARC.Forms
{
    public class FormTermsOfUse : ContentPage
    {
        /// <summary>
        /// Each entry becomes one label, shown in array order.
        /// </summary>
        string[] terms = new string[] { "Manuals are provided by the product manufacturer for safety, care and product longevity usage; and ignoring these resources may void warranty.",
                                        "Use the Getting Started guide for your robot product that is provided by the manufacturer.",
                                        "Robot products are licensed to you by the manufacturer. Tortarex is not responsible for, nor does it grant any support for robot products" };

        public FormTermsOfUse()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            var mainLayout = new StackLayout() { BackgroundColor = Color.FromHex("442E5F"), Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Padding = new Thickness(0, 10, 0, 0) };

            var slHeader = new StackLayout() { BackgroundColor = Constants.COLOR_BLUE, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Start };

            var lblTitle = new UILabel("Terms of Use for ARC by Tortarex", NamedSize.Medium) { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Constants.COLOR_BLUE, TextColor = Color.White };
            slHeader.Children.Add(lblTitle);

            mainLayout.Children.Add(slHeader);

            foreach(string term in terms)
            {
                // The trailing newline leaves a blank line between terms.
                var lblTerm = new UILabel(" * " + term + Environment.NewLine, NamedSize.Small) { HorizontalOptions = LayoutOptions.StartAndExpand, TextColor = Color.White };
                mainLayout.Children.Add(lblTerm);
            }

            // Button1 is the agree button and Button2 the disagree button.
            var ubrAccept = new UIButtonButtonRow("I Agree", "I Disagree");
            ubrAccept.Button1.Clicked += Button1_Clicked;
            ubrAccept.Button2.Clicked += Button2_Clicked;
            mainLayout.Children.Add(ubrAccept);



            // Wrapping the whole layout in a ScrollView keeps the buttons reachable when the text
            // is taller than the screen.
            var sv = new ScrollView();
            sv.Content = mainLayout;
            this.Content = sv;
        }

        private void Button2_Clicked(object sender, EventArgs e)
        {
            // The refusal is stored before the exit so that it persists.
            Common.SetRegistryEntry(Constants.RegistryKeys.AgreeTermsOfUseV4, false);
            // Ends the process with exit code 0.
            Environment.Exit(0);
        }

        private void Button1_Clicked(object sender, EventArgs e)
        {
            Common.SetRegistryEntry(Constants.RegistryKeys.AgreeTermsOfUseV4, true);
            // The pop is not awaited; the page returns to whatever page pushed it.
            Navigation.PopAsync();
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
