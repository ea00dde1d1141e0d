/*
 * Page that lists saved workspaces as buttons and deletes the one tapped after a Yes/No prompt.
 * The list is rebuilt on every appearance and after each delete, so it follows the storage folder;
 * Back pops the page.
 */
using System;
using ARC.Forms.RoboScratch.UC;
using ARC.Forms.UIHelpers;
using Xamarin.Forms;

namespace ARC.Forms.RoboScratch.Utility
{
    public class FormDelete : FormMaster
    {
        WrapLayout _wl;
        public FormDelete()
        {
            var labelTitle = new UILabel("Delete RoboScratch Files", NamedSize.Large);
            labelTitle.FontAttributes = FontAttributes.Bold;
            labelTitle.HorizontalOptions = LayoutOptions.CenterAndExpand;
            mainLayout.Children.Add(labelTitle);

            var btnBack = new UIButton("Back");
            btnBack.HorizontalOptions = LayoutOptions.Start;
            btnBack.Clicked += btnBack_Clicked;
            mainLayout.Children.Add(btnBack);

            _wl = new WrapLayout();
            mainLayout.Children.Add(_wl);

            Content = mainLayout;
        }

        private void refreshFileList()
        {
            // Clearing first keeps a rebuild from adding duplicate buttons.
            _wl.Children.Clear();

            foreach (var name in StorageManager.GetAllFilenames())
            {
                var btn = new UIButton(name);
                // The name is kept on the button so the click handler can pass it to
                // StorageManager.Delete.
                btn.Name = name;
                btn.TextColor = Color.White;
                btn.BackgroundColor = Constants.COLOR_BLUE;
                btn.BorderColor = Constants.COLOR_BLUE;
                btn.BorderWidth = 2;
                btn.CornerRadius = 12;
                btn.Clicked += Btn_Clicked;
                _wl.Children.Add(btn);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            refreshFileList();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        async void Btn_Clicked(object sender, EventArgs e)
        {
            var btn = (UIButton)sender;
            try
            {
                var result = await DisplayAlert("Delete?", btn.Name, "Yes", "No");
                // Nothing is deleted unless Yes is chosen.
                if (result)
                {
                    StorageManager.Delete(btn.Name);
                    refreshFileList();
                }
            }
            catch (Exception ex)
            {
                // A failure from the delete or the refresh is shown as an alert, and the page
                // stays open.
                await DisplayAlert("Error", ex.Message, "OK");
                return;
            }
        }

        async void btnBack_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
