using Android.Views;
using ARC.Forms.UIHelpers;
using TALBEREL;
using System;
using Xamarin.Forms;

namespace ARC.Forms
{
    /// <summary>
    /// Log page showing the last error message of the first TALBEREL connection, with a button that
    /// clears it.
    /// </summary>
    public class FormLog : FormMainMenuFrame
    {
        UILabel _lblDesc;
        public FormLog() : base(SelectedPageEnum.Log)
        {

            var layoutContent = new StackLayout();
            layoutContent.Padding = new Thickness(0);
            layoutContent.Orientation = StackOrientation.Vertical;


            // add the clear log button
            var btn = new UIButton("Clear Log");
            btn.BackgroundColor = Constants.COLOR_BLUE;
            btn.TextColor = Color.White;
            btn.Clicked += btnRow_OnClearClick;
            layoutContent.Children.Add(btn);

            // The text is read once when the page is built; it is not refreshed on later visits
            // unless the log is cleared.
            _lblDesc = new UILabel(TALBERELManager.EZBs[0].GetLastErrorMsg, NamedSize.Small);
            layoutContent.Children.Add(_lblDesc);

            // set scrollview content with our contents
            ScrollViewContent.Content = layoutContent;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }


        void btnRow_OnClearClick(object sender, EventArgs e)
        {
            TALBERELManager.EZBs[0].ClearLog();
            // Writing an entry right after clearing means the label shows that entry instead of an
            // empty log.
            TALBERELManager.EZBs[0].Log(false, "Log Cleared");
            _lblDesc.Text = TALBERELManager.EZBs[0].GetLastErrorMsg;
        }

    }
}
