/*
 * Lists the saved workspace files in the current project folder as buttons and deletes the one
 * tapped after a Yes/No prompt. refreshFileList rebuilds the list each time the page appears and
 * again after each delete, so the list matches the folder at those moments. Back pops the page,
 * and FormLoad, which pushes this page, rebuilds its own list when it reappears.
 */
using ARC.Forms.UC;
using ARC.Forms.UIHelpers;

using Xamarin.Forms;

namespace ARC.Forms.Blockly
{
    //--------------------------------------------------------------------------------------------------
    //--------------------------------------------------------------------------------------------------
    public class FormDelete : FormMaster
    {
        /// <summary>
        /// Holds the per-file buttons. It is created once in the constructor and then emptied and
        /// refilled by refreshFileList.
        /// </summary>
        private WrapLayout _wl = null;

        //--------------------------------------------------------------------------------------------------
        public FormDelete() : base()
        {
            UILabel lblTitle = new UILabel("Delete Blockly Files", NamedSize.Large);
            lblTitle.FontAttributes = FontAttributes.Bold;
            lblTitle.HorizontalOptions = LayoutOptions.CenterAndExpand;
            mainLayout.Children.Add(lblTitle);

            UIButton btnBack = new UIButton("Back");
            btnBack.HorizontalOptions = LayoutOptions.Start;
            btnBack.Clicked += btnBack_Clicked;
            mainLayout.Children.Add(btnBack);

            _wl = new WrapLayout();
            mainLayout.Children.Add(_wl);

            base.Content = mainLayout;
        }

        //--------------------------------------------------------------------------------------------------
        private void refreshFileList()
        {
            // Clearing first stops buttons from piling up, since the list is rebuilt on every
            // appearance and after every delete.
            _wl.Children.Clear();
            foreach (string filename in StorageManager.GetAllFilenames())
            {
                UIButton btn = new UIButton(filename);
                // Name holds the bare filename, without extension, that Btn_Clicked passes to
                // StorageManager.Delete.
                btn.Name = filename;
                btn.TextColor = Color.White;
                btn.BackgroundColor = Constants.COLOR_BLUE;
                btn.BorderColor = Constants.COLOR_BLUE;
                btn.BorderWidth = 2;
                btn.CornerRadius = 12;
                btn.Clicked += Btn_Clicked;
                _wl.Children.Add(btn);
            }
        }

        //--------------------------------------------------------------------------------------------------
        protected override void OnAppearing()
        {
            base.OnAppearing();

            refreshFileList();
        }

        //--------------------------------------------------------------------------------------------------
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        //--------------------------------------------------------------------------------------------------
        private async void Btn_Clicked(object sender, System.EventArgs e)
        {
            UIButton btn = (UIButton)sender;

            try
            {
                // The result is true only for Yes. No leaves the file untouched.
                bool deleteFile = await DisplayAlert("Delete?", btn.Name, "Yes", "No");

                if (deleteFile)
                {
                    StorageManager.Delete(btn.Name);
                    // Rebuilding the list removes the deleted file's button.
                    refreshFileList();
                }
            }
            catch (System.Exception ex)
            {
                // A failure in the prompt, the delete or the rebuild is shown here instead of
                // escaping the async void handler.
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }

        //--------------------------------------------------------------------------------------------------
        private async void btnBack_Clicked(object sender, System.EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
