/*
 * Shows the saved workspace files as buttons. Tapping one reads its XML and passes it back through
 * FormBlockly's static fields before this page pops itself. The file's name and contents go into
 * _FILENAME and _XML_FILESHEET, and _CALLBACKMODE is set to LoadCode; Back sets the mode to NA
 * instead. Button2 pushes FormDelete, and because refreshFiles runs in OnAppearing, the list is
 * rebuilt when that page is popped.
 */
using ARC.Forms.UIHelpers;

using Xamarin.Forms;

namespace ARC.Forms.Blockly
{
    //--------------------------------------------------------------------------------------------------
    //--------------------------------------------------------------------------------------------------
    public class FormLoad : FormMaster
    {
        private WrapLayout _wl = null;

        //--------------------------------------------------------------------------------------------------
        public FormLoad() : base()
        {
            // Button1 is wired to going back and Button2 to opening the delete page.
            UIButtonLabelButtonRow btnRow = new UIButtonLabelButtonRow("Back", "Load Workspace", "Delete");
            btnRow.LabelTitle.FontAttributes = FontAttributes.Bold;
            btnRow.Button1.Clicked += btnBack_Clicked;
            btnRow.Button2.Clicked += btnManage_Clicked;
            mainLayout.Children.Add(btnRow);

            _wl = new WrapLayout();
            mainLayout.Children.Add(_wl);

            base.Content = mainLayout;
        }

        //--------------------------------------------------------------------------------------------------
        private void refreshFiles()
        {
            _wl.Children.Clear();
            foreach (string filename in StorageManager.GetAllFilenames())
            {
                // The caption has a trailing bullet, so the bare filename needed for loading is
                // kept in Name instead.
                UIButton btn = new UIButton(filename + " •");
                btn.Name = filename;
                btn.TextColor = Color.White;
                btn.BackgroundColor = Color.White;
                btn.TextColor = Constants.COLOR_BLUE;
                btn.Clicked += Btn_Clicked;
                _wl.Children.Add(btn);
            }
        }

        //--------------------------------------------------------------------------------------------------
        protected override void OnAppearing()
        {
            base.OnAppearing();

            refreshFiles();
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
                // The file is read before any static field is set. If the read fails, the previous
                // filename, XML and mode stay as they were and this page stays open.
                string xml = StorageManager.Load(btn.Name);

                FormBlockly._FILENAME = btn.Name;
                FormBlockly._XML_FILESHEET = xml;
                // The mode is set only after the filename and XML are both in place, just before
                // popping.
                FormBlockly._CALLBACKMODE = FormBlockly.CallBackModeEnum.LoadCode;
                await Navigation.PopAsync();
            }
            catch (System.Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }

        //--------------------------------------------------------------------------------------------------
        private async void btnManage_Clicked(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new FormDelete());
        }

        //--------------------------------------------------------------------------------------------------
        private async void btnBack_Clicked(object sender, System.EventArgs e)
        {
            // Clears any pending mode, so leaving without picking a file does not ask for a load.
            FormBlockly._CALLBACKMODE = FormBlockly.CallBackModeEnum.NA;
            await Navigation.PopAsync();
        }
    }
}
