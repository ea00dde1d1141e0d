/*
 * Shows code text read-only in a scrolling white label, with a Back button that pops the page.
 */
using ARC.Forms.UC;
using ARC.Forms.UIHelpers;

using System;

using Xamarin.Forms;

namespace ARC.Forms.Blockly
{
    //--------------------------------------------------------------------------------------------------
    //--------------------------------------------------------------------------------------------------
    public class FormViewCode : FormMaster
    {
        //--------------------------------------------------------------------------------------------------
        public FormViewCode(string code) : base()
        {
            UIButton btnBack = new UIButton("Back");
            btnBack.BackgroundColor = Color.White;
            btnBack.TextColor = Color.Black;
            btnBack.HorizontalOptions = LayoutOptions.Start;
            btnBack.Clicked += btnBack_Clicked;
            mainLayout.Children.Add(btnBack);

            // The text is set once in the constructor, and nothing on the page changes it
            // afterwards.
            Label l = new Label();
            l.TextColor = Color.White;
            l.Text = code;

            ScrollView sl = new ScrollView();
            sl.Content = l;

            mainLayout.Children.Add(sl);

            base.Content = mainLayout;
        }

        //--------------------------------------------------------------------------------------------------
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        //--------------------------------------------------------------------------------------------------
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }


        //--------------------------------------------------------------------------------------------------
        private void btnBack_Clicked(object sender, EventArgs e)
        {
            // The pop is started without being awaited, so the handler returns at once.
            Navigation.PopAsync();
        }
    }
}
