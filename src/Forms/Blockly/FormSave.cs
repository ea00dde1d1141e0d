/*
 * Saves the current workspace XML from FormBlockly._XML_FILESHEET under a filename, prefilled from
 * FormBlockly._FILENAME. On Save, an existing file with the same sanitized name must be confirmed.
 * StorageManager then writes the file, the entered text becomes the new _FILENAME and the page
 * pops. Failures, including an empty name, are shown in an alert and keep the page open.
 */
using ARC.Forms.UC;
using ARC.Forms.UIHelpers;

using System;

using Xamarin.Forms;

namespace ARC.Forms.Blockly
{
    //--------------------------------------------------------------------------------------------------
    //--------------------------------------------------------------------------------------------------
    public class FormSave : FormMaster
    {
        private UILabelInputButtonRow _btnSave = null;

        //--------------------------------------------------------------------------------------------------
        public FormSave() : base()
        {
            UILabel lblTitle = new UILabel("Save RoboScratch Workspace", NamedSize.Large);
            lblTitle.FontAttributes = FontAttributes.Bold;
            lblTitle.HorizontalOptions = LayoutOptions.CenterAndExpand;
            mainLayout.Children.Add(lblTitle);

            UIButton btnBack = new UIButton("Back");
            btnBack.HorizontalOptions = LayoutOptions.Start;
            btnBack.Clicked += btnBack_Clicked;
            mainLayout.Children.Add(btnBack);

            // The field is prefilled with the current workspace name, so saving again without
            // changing it goes through the overwrite prompt.
            _btnSave = new UILabelInputButtonRow("Filename", FormBlockly._FILENAME, Keyboard.Default, NamedSize.Medium, "Save");
            _btnSave.Button.Clicked += Button_Clicked;
            mainLayout.Children.Add(_btnSave);

            base.Content = mainLayout;
        }

        //--------------------------------------------------------------------------------------------------
        private async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                // If a file with this name, trimmed and sanitized as Save does, already exists, the
                // user is asked before it is replaced. Answering No leaves both the file and the
                // page as they are.
                if (StorageManager.Exists(Common.Sanitize(_btnSave.Text.Trim())))
                {
                    // The prompt shows the text as typed, before trimming and sanitizing.
                    bool doOverwrite = await DisplayAlert("Overwrite?", _btnSave.Text, "Yes", "No");
                    if (!doOverwrite)
                        return;
                }

                // Save trims and sanitizes the name itself and throws on an empty result, which
                // the catch below shows as an alert.
                StorageManager.Save(_btnSave.Text, FormBlockly._XML_FILESHEET);
                // Reached only after a successful write. The raw entered text, not the sanitized
                // name, becomes the current filename.
                FormBlockly._FILENAME = _btnSave.Text;
                await Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Uh oh", ex.Message, "OK");
            }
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
        private async void btnBack_Clicked(object sender, System.EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
