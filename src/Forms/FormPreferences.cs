/*
 * Lets the user enter an email and password, checks them through a web service call, and on
 * success stores the email and the returned auth value in the registry. The constructor builds the
 * form and wires four buttons. OnAppearing creates a fresh service client and subscribes to its
 * completion event; OnDisappearing cancels and disposes it, so Save only works while the page is
 * visible. Save trims the inputs, disables itself and starts the call, and the completion handler
 * re-enables the button and reports the outcome on the main thread.
 */
using System;
using ARC.Forms.UIHelpers;
using ARC.valratia_apps;
using Xamarin.Forms;

namespace ARC.Forms;

public class FormPreferences : FormMainMenuFrame {
    private UIButtonButtonRow _btnSaveOrCreate;
    private UILabelInputRow _rowEmail;
    private UILabelInputRow _rowPassword;
    private UIButtonButtonRow _btnCancelOrRecover;
    private ARC.valratia_apps.WebService _ws;

    public FormPreferences() : base(SelectedPageEnum.Preferences)
    {
        var layout = new StackLayout() { Padding = new Thickness(0, 20, 0, 0), Orientation = StackOrientation.Vertical };
        var cLayout = new StackLayout() { Orientation = StackOrientation.Vertical };
            
        // The email row is prefilled from the stored registry value, falling back to an empty
        // string; the password row is never prefilled.
        _rowEmail = new UILabelInputRow("Email", Common.GetRegistryEntry(Constants.RegistryKeys.Email, string.Empty), Keyboard.Email, NamedSize.Medium);
        _rowEmail.Label.TextColor = Color.Black;
        cLayout.Children.Add(_rowEmail);

        _rowPassword = new UILabelInputRow("Password", string.Empty, Keyboard.Text, NamedSize.Medium);
        _rowPassword.TextBox.IsPassword = true;
        _rowPassword.Label.TextColor = Color.Black;
        _rowPassword.TextBox.Keyboard = Keyboard.Create(KeyboardFlags.None); // this disables auto caps and suggesting next/none fields
        cLayout.Children.Add(_rowPassword);

        var frame = new Frame() { HasShadow = true, BorderColor = Color.Black, Content = cLayout };
        layout.Children.Add(frame);

        _btnSaveOrCreate = new UIButtonButtonRow("Save", "Create Account");
        _btnSaveOrCreate.Padding = new Thickness(0, 10, 0, 0);
        _btnSaveOrCreate.Button1.Clicked += btnSave_Clicked;
        _btnSaveOrCreate.Button2.Clicked += btnCreateAccount_Clicked;
        layout.Children.Add(_btnSaveOrCreate);

        _btnCancelOrRecover = new UIButtonButtonRow("Cancel", "Recover Password");
        // Sizes the second row's buttons from the first row's current widths so the two rows line
        // up.
        _btnCancelOrRecover.Button1.WidthRequest = _btnSaveOrCreate.Button1.Width;
        _btnCancelOrRecover.Button2.WidthRequest = _btnSaveOrCreate.Button2.Width;
        _btnCancelOrRecover.Button1.Clicked += Cancel_Clicked;
        _btnCancelOrRecover.Button2.Clicked += btnRecovery_Clicked;
        layout.Children.Add(_btnCancelOrRecover);

        ScrollViewContent.Content = layout;
    }

    protected override void OnAppearing()
    {
        // A new client is built on every appearance because OnDisappearing disposes it and sets
        // the field to null.
        _ws = new ARC.valratia_apps.WebService();
        _ws.GetWebAuthGuidCompleted += _ws_GetWebAuthGuidCompleted;
        _btnSaveOrCreate.Button1.IsEnabled = true;

        base.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        if ( _ws != null )
        {
            // Cancels the pending call identified by the _getWebAuthGuid token; a cancelled
            // completion is then ignored by the handler.
            _ws.CancelAsync(_getWebAuthGuid);
            _ws.Dispose();
            _ws = null;
        }

        base.OnDisappearing();
    }

    private void btnRecovery_Clicked(object sender, EventArgs e)
    {
        Common.OpenWebBrowserTo("https://robot-portal.example/Account/ForgotPassword");
    }

    private async void btnCreateAccount_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new FormPreferencesCreateAccount());
    }

    private void Cancel_Clicked(object sender, EventArgs e)
    {
        // The navigation task is not awaited, so this handler returns before the pop finishes.
        Navigation.PopToRootAsync();
    }

    private void btnSave_Clicked(object sender, EventArgs e)
    {
        // Spins the button two full turns over two seconds as busy feedback; the animation is not
        // awaited.
        _btnSaveOrCreate.Button1.RotateXTo(360 * 2, 1000 * 2);

        // The trimmed values are written back, so the email saved on success matches the one that
        // was sent.
        _rowEmail.Text = _rowEmail.Text.Trim();
        _rowPassword.Text = _rowPassword.Text.Trim();

        // Blocks repeat requests until the completion handler, or the next OnAppearing, enables
        // the button again.
        _btnSaveOrCreate.Button1.IsEnabled = false;
        _ws.GetWebAuthGuidAsync(_rowEmail.Text, _rowPassword.Text); // we can call this and it's async
    }

    /// <summary>
    /// Only its object identity matters; it serves as the user-state token for cancellation.
    /// </summary>
    private object _getWebAuthGuid = new object();
    private void _ws_GetWebAuthGuidCompleted(object sender, valratia_apps.GetWebAuthGuidCompletedEventArgs e)
    {
        // Drops results that arrive after the page has disappeared and the client was released.
        if (_ws == null) return;
        if (e.Cancelled) return;

        try
        {
            // The completion can arrive off the UI thread, so control changes are marshalled to
            // the main thread.
            Device.BeginInvokeOnMainThread(() => { _btnSaveOrCreate.Button1.IsEnabled = true; });

            if (e.Error != null)
                throw new Exception(e.Error.Message.Replace("Server was unable to process request. --->", string.Empty));

            // An empty result means the credentials were rejected; any other value is kept as the
            // auth value.
            if (e.Result != string.Empty)
            {
                Common.SetRegistryEntry(Constants.RegistryKeys.Email, _rowEmail.Text);
                Common.SetRegistryEntry(Constants.RegistryKeys.WebserviceAuthGuid, e.Result);

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Success", "Your user credentials have been verified and saved", "Ok");
                    // Returns to the root page only after the user dismisses the success alert.
                    await Navigation.PopToRootAsync();
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                                               {
                                                   await DisplayAlert("Error", "Incorrect email/password", "Ok");
                                               });
            }
        }
        catch (Exception exp)
        {
            Device.BeginInvokeOnMainThread(async () =>
                                           {
                                               await DisplayAlert("Error", exp.Message, "Ok");
                                           });
        }
    }
}
