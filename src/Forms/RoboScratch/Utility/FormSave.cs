/*
 * Page for saving the current workspace under a name, prefilled with FormRoboScratch._FILENAME.
 * Saving turns each control in FormRoboScratch._STATE_HISTORY into an Item carrying its settings,
 * type name and bounds. It writes them as one Config through StorageManager, records the name and
 * returns to the previous page.
 */
using ARC.Forms.RoboScratch.UC;
using ARC.Forms.UIHelpers;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ARC.Forms.RoboScratch.Utility
{
    public class FormSave : FormMaster
    {
        UILabelInputButtonRow _btnSave;

        public FormSave()
        {
            var labelTitle = new UILabel("Save RoboScratch Workspace", NamedSize.Large);
            labelTitle.FontAttributes = FontAttributes.Bold;
            labelTitle.HorizontalOptions = LayoutOptions.CenterAndExpand;
            mainLayout.Children.Add(labelTitle);

            var btnBack = new UIButton("Back");
            btnBack.HorizontalOptions = LayoutOptions.Start;
            btnBack.Clicked += btnBack_Clicked;
            mainLayout.Children.Add(btnBack);

            _btnSave = new UILabelInputButtonRow("Filename", FormRoboScratch._FILENAME, Keyboard.Default, NamedSize.Medium, "Save");
            _btnSave.Button.Clicked += Button_Clicked;
            mainLayout.Children.Add(_btnSave);

            Content = mainLayout;
        }

        async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The name is trimmed and sanitized as Save does, so the prompt appears for any
                // text that is saved over a listed name.
                if (StorageManager.Exists(Common.Sanitize(_btnSave.Text.Trim())))
                    if (!await DisplayAlert("Overwrite?", _btnSave.Text, "Yes", "No"))
                        return;

                // Items keep the order of the history, which is the order FormLoad rebuilds them
                // in.
                var lItem = new List<Item>();
                foreach (var controlObj in FormRoboScratch._STATE_HISTORY)
                {
                    var i = ((UCBase)controlObj).GetConfiguration();
                    // type and Bounds are set here for every control, so a control's own
                    // GetConfiguration fills only its settings fields.
                    i.type = controlObj._TYPE.ToString();
                    i.Bounds = controlObj._Bounds;
                    lItem.Add(i);
                }
                var c = new Config();
                c.Items = lItem.ToArray();

                // Save trims and sanitizes the name and throws on an empty one. That message
                // appears in the alert below, and the page stays open.
                StorageManager.Save(_btnSave.Text, c);

                FormRoboScratch._FILENAME = _btnSave.Text;

                await Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Uh oh", ex.Message, "OK");
                return;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        async void btnBack_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
