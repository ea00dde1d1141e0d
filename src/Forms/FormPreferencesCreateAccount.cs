/*
 * A preferences page that collects a full name, email, username, country and a password entered
 * twice, then creates an account through a web service. Each time the page appears, it builds a
 * new WebService, hooks its completion events and requests the country list, which fills and
 * enables the country picker. On disappearing, it cancels both calls by their state objects,
 * disposes the service and nulls the field, so late completions are ignored. Create validates the
 * input, disables itself and starts AddUserV2Async; on success, the completion handler saves the
 * email and result in the registry and returns to the root page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ARC.valratia_apps;
using ARC.Forms.UIHelpers;
using Xamarin.Forms;

namespace ARC.Forms
{
    public class FormPreferencesCreateAccount : FormMainMenuFrame
    {
        UIButtonButtonRow _btnCancelOrCreate;

        UILabelInputRow _rowEmail;
        UILabelInputRow _rowFullname;
        UILabelInputRow _rowPassword;
        UILabelInputRow _rowPassword2;
        UILabelPickerRow _rowCountryId;
        UILabelInputRow _rowUsername;

        /// <summary>
        /// Non-null only while the page is shown; both completion handlers test for null before
        /// doing anything.
        /// </summary>
        WebService _ws = null;

        /// <summary>
        /// Separate state tokens tag the add-user and country-list calls, so OnDisappearing can
        /// cancel each one by its token.
        /// </summary>
        object _stateAddUser = new object();
        object _stateCountry = new object(); 


        public FormPreferencesCreateAccount()
            : base(FormMainMenuFrame.SelectedPageEnum.Preferences)
        {

            StackLayout slMain = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0, 20, 0, 0)
            };

            StackLayout slSettings = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(10),
                BackgroundColor = Color.FromHex("442E5F")
            };

            _rowFullname = new UILabelInputRow("Full Name", string.Empty, Keyboard.Text);
            _rowFullname.TextBox.Keyboard = Keyboard.Create(KeyboardFlags.None);
            slSettings.Children.Add(_rowFullname);

            _rowEmail = new UILabelInputRow("Email", string.Empty, Keyboard.Email);
            // Only the email field has a change handler. Every keystroke there overwrites the
            // username, including anything typed into it by hand.
            _rowEmail.TextBox.TextChanged += TextBox_TextChanged;
            slSettings.Children.Add(_rowEmail);

            _rowUsername = new UILabelInputRow("Username",string.Empty, Keyboard.Text );
            _rowUsername.TextBox.Keyboard = Keyboard.Create(KeyboardFlags.None);
            slSettings.Children.Add(_rowUsername);

            _rowCountryId = new UILabelPickerRow("Country");
            // Stays disabled until the country list has been loaded into the picker.
            _rowCountryId.IsEnabled = false;
            slSettings.Children.Add(_rowCountryId);

            _rowPassword = new UILabelInputRow("Password", string.Empty, Keyboard.Text);
            _rowPassword.TextBox.IsPassword = true;
            _rowPassword.TextBox.Keyboard = Keyboard.Create(KeyboardFlags.None);
            slSettings.Children.Add(_rowPassword);

            _rowPassword2 = new UILabelInputRow("Re-enter Password", string.Empty, Keyboard.Text);
            _rowPassword2.TextBox.IsPassword = true;
            _rowPassword2.TextBox.Keyboard = Keyboard.Create(KeyboardFlags.None);
            slSettings.Children.Add(_rowPassword2);
            

            
            slMain.Children.Add(slSettings);

            _btnCancelOrCreate = new UIButtonButtonRow("Cancel","Create");
            _btnCancelOrCreate.Padding = new Thickness(0, 10, 0, 0);
            _btnCancelOrCreate.Button1.Clicked += btnCancel_Clicked;
            _btnCancelOrCreate.Button2.Clicked += btnSave_Clicked;
            slMain.Children.Add(_btnCancelOrCreate);

            this.ScrollViewContent.Content = slMain;
        }
      
        protected override void OnAppearing()
        {
            // A fresh service is needed on each appearance because OnDisappearing disposes the
            // previous one and sets the field to null.
            _ws = new WebService();
            _ws.AddUserV2Completed += _ws_AddUserV2Completed;
            _ws.GetCountryListCompleted += _ws_GetCountryListCompleted;
            // Re-enables Create in case a previous visit left it disabled during a pending
            // request.
            _btnCancelOrCreate.Button2.IsEnabled = true;
            // Clearing first stops countries being added twice when the page appears again.
            _rowCountryId.Picker.Clear();
            _ws.GetCountryListAsync(_stateCountry);

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            if (_ws != null)
            {
                _ws.CancelAsync(_stateAddUser);
                _ws.CancelAsync(_stateCountry);
                _ws.Dispose();
                _ws = null;
            }

            base.OnDisappearing();
        }

        void _ws_GetCountryListCompleted(object sender, GetCountryListCompletedEventArgs e)
        {
            if (_ws == null)
                return;

            if(e.Cancelled)
                return;

            if (e.Error != null)
            {
                // Without a country list, the user sees an alert, and after it is dismissed the
                // page is popped.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                {
                    await this.DisplayAlert("Error",
                        "Unable to get list of countries from server. Are you connected to the internet?", "Ok");
                    await this.Navigation.PopAsync();
                });

                return;
            }

            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                foreach (CountryCls cls in e.Result)
                {
                    // The item text is the country name and its value is the ID, which
                    // btnSave_Clicked later converts with Convert.ToInt32.
                    _rowCountryId.Picker.AddItem(cls.CountryName, cls.ID);
                }

                _rowCountryId.IsEnabled = true;
            });
        }

        void btnCancel_Clicked(object sender, EventArgs e)
        {
            this.Navigation.PopToRootAsync();
        }

        void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
             // The username is taken from the text before the first '@', or the whole text if
             // there is none. Every '-' then becomes '_'. For example, "jo-ann@host" gives
             // "jo_ann".
             if(_rowEmail.Text.Contains("@")){
                _rowUsername.Text = _rowEmail.Text.Remove(_rowEmail.Text.IndexOf('@')); 
             }else{
                 _rowUsername.Text = _rowEmail.Text;
             }
             _rowUsername.Text = _rowUsername.Text.Replace("-", "_");
        }

        async void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The 250 ms spin is awaited, so validation runs only after the animation ends.
                await _btnCancelOrCreate.Button2.RotateXTo(360, 250);
                // An index of -1 means no country is chosen. Throwing sends control to the catch
                // block, which shows the message in an alert.
                if(_rowCountryId.Picker.SelectedIndex == -1)
                {
                    throw new Exception("Select a country");
                }

                // The trimmed values are written back to the fields, so the user sees exactly what
                // will be sent. The username is not trimmed.
                _rowEmail.Text = _rowEmail.Text.Trim();
                _rowPassword.Text = _rowPassword.Text.Trim();
                _rowFullname.Text = _rowFullname.Text.Trim();
                _rowPassword.Text = _rowPassword.Text.Trim();
                _rowPassword2.Text = _rowPassword2.Text.Trim();

                // This fallback runs only when the username is empty and the email contains '@'.
                // Otherwise an empty username is sent as it is.
                if (_rowUsername.Text == string.Empty
                    && _rowEmail.Text.Contains("@"))
                {
                    _rowUsername.Text = _rowEmail.Text.Remove(_rowEmail.Text.IndexOf('@')); 
                    _rowUsername.Text = _rowUsername.Text.Replace("-", "_");
                }

                // The comparison happens after trimming, so passwords that differ only in leading
                // or trailing spaces count as matching.
                if (_rowPassword.Text != _rowPassword2.Text)
                    throw new Exception("Passwords do not match");

                // Disabled so the user cannot tap it again while the request is pending;
                // _ws_AddUserV2Completed enables it again.
                _btnCancelOrCreate.Button2.IsEnabled = false;

                _ws.AddUserV2Async(_rowEmail.Text, _rowFullname.Text, _rowPassword.Text, 
                    Convert.ToInt32(_rowCountryId.Picker.SelectedValue), _rowUsername.Text,
                     _stateAddUser);
            }
            catch (Exception ex)
            {
                // Strips the server's wrapper prefix from the message, so validation and server
                // errors show only their own text.
                await this.DisplayAlert("Error", ex.Message.Replace(
                    "Server was unable to process request. --->", string.Empty)  , "Ok");
            }
        }

        void _ws_AddUserV2Completed(object sender, AddUserV2CompletedEventArgs e)
        {
            if (_ws == null)
                return;

            if (e.Cancelled)
                return;

            try
            {
                // Create is enabled again whatever the outcome, and the change is posted to the
                // main thread.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    _btnCancelOrCreate.Button2.IsEnabled = true;
                });

                if (e.Error != null)
                {
                    // The message is copied into a local before being posted to the main thread.
                    string errTxt = e.Error.Message;

                    Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                    {
                        await this.DisplayAlert("Error", errTxt , "Ok");
                    });
                    return;
                }

                Common.SetRegistryEntry(Constants.RegistryKeys.Email, _rowEmail.Text);
                // The call's result is stored under the WebserviceAuthGuid key, next to the email
                // that was sent.
                Common.SetRegistryEntry(Constants.RegistryKeys.WebserviceAuthGuid, e.Result);


                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                {
                    await this.DisplayAlert("Success", "Your user credentials have been verified and saved", "Ok");
                    // Returns to the root page only after the user dismisses the success alert.
                    await this.Navigation.PopToRootAsync();
                });


            }
            catch (Exception ex)
            {
                // Exceptions thrown here, such as from the registry writes, are shown with a
                // prefix about connecting to the server.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                {
                    await this.DisplayAlert("Error", "Unable to connect to ARC Server. " + ex.Message , "Ok");
                });
            }
        }


    }
}
