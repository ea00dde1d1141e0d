/*
 * Edits a named servo fine-tune profile. The page uses the project's first AutoPosition or
 * AutoPositionNoMovement configuration and shows its snapshot with one number selector per servo
 * at scaled control points. If a profile with the entered name exists, its XML is loaded into the
 * fine-tune state before the selectors read their starting values. Each change is written to the
 * first EZB's servo fine-tune, and the servo is then re-centred. Save stores the current fine-tune
 * XML under the name; positive IDs are treated as read-only cloud profiles and local profiles get
 * negative IDs. The _modified flag governs both Save and the Cancel prompt.
 */
using System;
using System.IO;
using ARC.Config;
using ARC.Forms.UC;
using ARC.Forms.UIHelpers;
using ARC.Servo_Fine_Tune;
using TALBEREL;
using Xamarin.Forms;

namespace ARC.Forms
{
    public class FormServoProfile : ContentPage
    {
        

        AbsoluteLayout _layoutInterface = null;

        UILabelInputRow _uiName = null;

        /// <summary>
        /// Holds the buttons and the name row; loadUI subtracts its Height from the screen height.
        /// </summary>
        StackLayout _slMenu;

        /// <summary>
        /// Set by the first selector change or by Reset and never cleared. Save refuses without it,
        /// and Cancel asks for confirmation when it is set.
        /// </summary>
        bool _modified;

        Label _lblHelpDetails;

        public FormServoProfile(string name)
        {
            NavigationPage.SetHasNavigationBar(this, false);

            var mainLayout = new StackLayout() { Orientation = StackOrientation.Vertical, Padding = new Thickness(0), BackgroundColor = Color.FromHex("442E5F") };

            _slMenu = new StackLayout()
            {
                Padding = new Thickness(10, 4, 4, 0),
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill
            };

            var btnCancel = new UIButton("  Cancel  ");
            btnCancel.Clicked += btnCancel_Clicked;
            _slMenu.Children.Add(btnCancel);

            var btnReset = new UIButton("  Reset  ");
            btnReset.Clicked += btnReset_Clicked;
            _slMenu.Children.Add(btnReset);

            var btnSave = new UIButton("  Save  ");
            btnSave.Clicked += btnSave_Clicked;
            _slMenu.Children.Add(btnSave);


            // The name text serves twice: it finds an existing profile to load and it becomes the
            // saved title.
            _uiName = new UILabelInputRow("Name:", name, Keyboard.Text, NamedSize.Medium);
            _uiName.Padding = new Thickness(20, 0, 10, 0);
            _uiName.HorizontalOptions = LayoutOptions.FillAndExpand;

            _slMenu.Children.Add(_uiName);

            mainLayout.Children.Add(_slMenu);

            _layoutInterface = new AbsoluteLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                Padding = new Thickness(0)
            };

            mainLayout.Children.Add(_layoutInterface);

            this.Content = mainLayout;
        }

        /// <summary>
        /// Loading happens on each appearance rather than in the constructor; the layout is sized
        /// from the screen less the menu's height, as it is not measured yet.
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
                loadUI();
            }
            catch (Exception ex)
            {
                TALBERELManager.Log("Error rendering auto position pose: {0}", ex);
                
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Rendering Error", ex.Message, "Ok");
                });
            }


            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        void loadUI()
        {
            ConfigurationFormV2 cf = null;
            // The first matching configuration wins; both form types give the same servo and
            // control point data.
            foreach (var c in FormMainMenu._APP_CONFIG.ConfigurationFormList)
            {
                if (c.FormType == "AutoPosition" || c.FormType == "AutoPositionNoMovement")
                {
                    cf = c;
                    break;
                }
            }

            // The throw reaches OnAppearing's catch before the layout is cleared, so any earlier
            // render stays visible under the alert.
            if (cf == null)
                throw new Exception("This project does not contain an AutoPosition control for creating a servo profile");

            _layoutInterface.Children.Clear();

            


            _layoutInterface.BackgroundColor = Color.White;
            _layoutInterface.WidthRequest = FormMainMenu._SCREEN_SIZE.Width;
            _layoutInterface.HeightRequest = FormMainMenu._SCREEN_SIZE.Height - _slMenu.Height;

            // Control points are placed in an 841 by 511 coordinate space, and these scalars map
            // that space onto the layout's requested size, since it is not measured yet.
            float scalarW = TALBEREL.Functions.GetScalarFromRange((int)_layoutInterface.WidthRequest, 841, 0);
            float scalarH = TALBEREL.Functions.GetScalarFromRange((int)_layoutInterface.HeightRequest, 511, 0);

            var img = new Image() { Aspect = Aspect.AspectFit };
            if (cf.AutoPositioner.Snapshot.Length > 0)
                img.Source = ImageSource.FromStream(() => new MemoryStream(cf.AutoPositioner.Snapshot));
            else
                img.Source = ImageSource.FromStream(() => new MemoryStream(FormMainMenu._APP_CONFIG.ValraTia.Snapshot));

            // The image fills the whole layout, and AspectFit keeps its proportions inside that
            // box.
            _layoutInterface.Children.Add(img, new Rectangle(0, 0, _layoutInterface.WidthRequest, _layoutInterface.HeightRequest));

            _lblHelpDetails = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgb(64, 64, 64),
                TextColor = Color.Yellow,
                Text = "Touch a servo value and drag left/right to adjust the fine tune offset",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Opacity = 1
            };
            // Added after the image, so the help label overlays the picture at the top-left
            // corner.
            _layoutInterface.Children.Add(_lblHelpDetails, new Point(0, 0));

            // The lookup returns -1 for an unknown name. In that case nothing is loaded, and the
            // selectors show the controller's current fine-tune values. Loading must happen before
            // the loop because each selector reads GetServoFineTune.
            int profileId = ServoProfileStorageManager.GetIdByName(_uiName.TextBox.Text);
            if (profileId != -1)
                ServoFineTuneHelper.LoadFineTuneConfigFromXML(ServoProfileStorageManager.GetConfigXML(profileId));

            for (int i = 0; i < cf.AutoPositioner.AutoPositionConfig.Servos.Length; i++)
            {
                var p = cf.AutoPositioner.AutoPositionConfig.Servos[i];
                System.Drawing.Point point = cf.AutoPositioner.AutoPositionControlPoints[i];

                // Selector boxes are 40 by 30 and unscaled; only their positions follow the
                // scalars.
                Rectangle rect = new Rectangle(point.X * scalarW, point.Y * scalarH, 40, 30);

                var ucns = new UCNumberSelector(i.ToString(), Color.Silver, Color.Black, true, TALBERELManager.EZBs[0].Servo.GetServoFineTune(p));
                // Offsets are limited to the range from -45 to 45.
                ucns.MinimumValue = -45;
                ucns.MaximumValue = 45;
                // Param carries the servo port, which b_OnChange and Reset cast back to
                // ServoPortEnum.
                ucns.Param = p;
                ucns.OnChange += b_OnChange;
                _layoutInterface.Children.Add(ucns, rect);

                // Centring each servo lets the current offset be judged at the centre position.
                TALBERELManager.EZBs[0].Servo.SetServoPosition(p, Servo.SERVO_CENTER);
            }
        }

        /// <summary>
        /// Occurs when a val has been changed on the number selector
        /// </summary>
        /// <param name="sender"></param>
        private void b_OnChange(UCNumberSelector sender)
        {
            // Only the first change fades the help label, over 1000 ms.
            if (!_modified)
            {
                _lblHelpDetails.FadeTo(0, 1000);
                _modified = true;
            }

            var servoPort = (TALBEREL.Servo.ServoPortEnum)sender.Param;
            // The offset is set first so that moving to centre then shows the new trim.
            TALBERELManager.EZBs[0].Servo.SetServoFineTune(servoPort, sender.Value);
            TALBERELManager.EZBs[0].Servo.SetServoPosition(servoPort, Servo.SERVO_CENTER);
        }

        private async void btnReset_Clicked(object sender, EventArgs e)
        {
            bool action = await DisplayAlert("Reset", "Reset all fine tuning to zeros?", "Ok", "Cancel");
            if (!action)
                return;

            // The controller is reset first; the loop below then brings the selectors and servo
            // positions in line with it.
            TALBERELManager.EZBs[0].Servo.ResetServoFineTune();

            // clear all of the number selectors and reset positions
            foreach (View v in _layoutInterface.Children)
            {
                // Only views of exactly this type match; the image, the help label and any
                // subclasses are skipped.
                if (v.GetType() == typeof(UCNumberSelector))
                {
                    var ucns = (UCNumberSelector)v;
                    ucns.Value = 0;

                    var servoPort = (TALBEREL.Servo.ServoPortEnum)ucns.Param;
                    TALBERELManager.EZBs[0].Servo.SetServoPosition(servoPort, Servo.SERVO_CENTER);
                }
            }

            // A reset counts as a change, so it can be saved.
            _modified = true;
        }

        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (!_modified)
                {
                    await DisplayAlert("Unable To Save", "There have been no changes to this profile.", "Ok");
                    return;
                }

                // The name is trimmed, so a name of only whitespace is rejected.
                string name = _uiName.TextBox.Text.Trim();
                if (name == string.Empty)
                {
                    await DisplayAlert("Invalid Name", "Please enter a value name for this servo profile", "Ok");
                    return;
                }

                int id = ServoProfileStorageManager.GetIdByName(name);
                // A positive ID marks a cloud profile. An ID of -1 means the name is new. Any
                // other value, zero or negative, is an existing local profile and leads to the
                // overwrite prompt.
                if (id > 0)
                {
                    await DisplayAlert("Readonly Profile", "This is an EZ-Cloud profile, which cannot be modified. Enter a new filename", "Ok");
                    return;
                }

                if (id == -1)
                {
                    // The 64-bit tick count is truncated to an int and made non-positive. For
                    // example, a truncated value of 123456 becomes an ID of -123456.
                    id = 0 - Math.Abs((int)DateTime.Now.Ticks);
                }
                else
                {
                    // verify the user wants to overwrite the existing servo profile
                    bool yesNo = await DisplayAlert("Overwrite?", "Do you wish to overwrite the existing servo profile?", "Ok", "Cancel");
                    if (!yesNo)
                        return;
                }

                var ftXml = ServoFineTuneHelper.GetFineTuneConfigXml();
                // The profile is stored with an empty description and an empty thumbnail.
                var profile = new valratia_apps.EZBuilderServoProfile() { Description = string.Empty, ID = id, LastModified = DateTime.Now, Title = name, Thumbnail = new byte[0] };
                ServoProfileStorageManager.Save(ftXml, profile);

                // The page closes only after a successful save; each early return leaves it open.
                await Navigation.PopAsync();
            }
            catch (Exception exc)
            {
                // Any failure from storage or XML capture is shown in an alert, and the page stays
                // open.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Error", exc.Message, "Ok");
                });
            }
        }

        private async void btnCancel_Clicked(object sender, EventArgs e)
        {
            // Unmodified pages close without asking.
            if (_modified)
            {
                bool exitWithoutSave = await DisplayAlert("Exit?", "Exit without saving?", "Ok", "Cancel");
                if (!exitWithoutSave)
                    return;
            }

            await Navigation.PopAsync();
        }
    }
}
