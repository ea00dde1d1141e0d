/*
 * Page for opening a saved workspace. Each appearance lists the stored names as buttons. Tapping
 * one loads its Config, rebuilds every Item into a control of the matching type with its settings
 * and position, and puts the result in FormRoboScratch._STATE_HISTORY before returning. The third
 * button opens FormDelete, and because this page refreshes on appearing, returning from it shows
 * the updated list.
 */
using System;
using ARC.Forms.RoboScratch.UC;
using ARC.Forms.UIHelpers;
using Xamarin.Forms;

namespace ARC.Forms.RoboScratch.Utility
{
    public class FormLoad : FormMaster
    {
        WrapLayout _wl;
        public FormLoad()
        {
            var row = new UIButtonLabelButtonRow("Back", "Load Workspace", "Delete");
            row.LabelTitle.FontAttributes = FontAttributes.Bold;
            // Button1 is wired to going back and Button2 to the delete page.
            row.Button1.Clicked += btnBack_Clicked;
            row.Button2.Clicked += btnManage_Clicked;
            mainLayout.Children.Add(row);

            _wl = new WrapLayout();
            mainLayout.Children.Add(_wl);

            Content = mainLayout;
        }

        private void refreshFiles()
        {
            _wl.Children.Clear();
            foreach (var item in StorageManager.GetAllFilenames())
            {
                // The bullet is added only to the visible text. Name keeps the bare file name that
                // StorageManager.Load needs.
                var btn = new UIButton(item + " •");
                btn.Name = item;
                btn.BackgroundColor = Color.White;
                btn.TextColor = Constants.COLOR_BLUE;
                btn.Clicked += Btn_Clicked;
                _wl.Children.Add(btn);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            refreshFiles();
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
                var config = StorageManager.Load(btn.Name);
                // The history is cleared before the items are read, so a failure partway leaves
                // only the controls built up to that point.
                FormRoboScratch._STATE_HISTORY.Clear();
                foreach (var item in config.Items)
                {
                    UCBase ucItem = null;
                    // Each saved type string is compared with a ControlTypeEnum name, the same
                    // text FormSave stores. Direction-based controls get their direction here, and
                    // a module also gets its title from Str1.
                    if (item.type == FormRoboScratch.ControlTypeEnum.Action.ToString())
                        ucItem = new UCAction();
                    else if (item.type == FormRoboScratch.ControlTypeEnum.ActionWaitUntilComplete.ToString())
                        ucItem = new UCActionWaitUntilComplete();
                    else if (item.type == FormRoboScratch.ControlTypeEnum.CameraTakePicture.ToString())
                        ucItem = new UCCameraTakePicture();
                    else if (item.type == FormRoboScratch.ControlTypeEnum.CameraWaitForColor.ToString())
                        ucItem = new UCCameraWaitForColor();
                    else if (item.type == FormRoboScratch.ControlTypeEnum.CameraWaitForFace.ToString())
                        ucItem = new UCCameraWaitForFace();
                    else if (item.type == FormRoboScratch.ControlTypeEnum.CameraWaitForGlyph.ToString())
                        ucItem = new UCCameraWaitForGlyph();
                    else if (item.type == FormRoboScratch.ControlTypeEnum.Microphone.ToString())
                        ucItem = new UCMicrophone();
                    else if (item.type == FormRoboScratch.ControlTypeEnum.MicrophoneWait.ToString())
                        ucItem = new UCMicrophoneWait();
                    else if (item.type == FormRoboScratch.ControlTypeEnum.Forward.ToString())
                        ucItem = new UCMove(UCMove.DirectionEnum.Forward);
                    else if (item.type == FormRoboScratch.ControlTypeEnum.Reverse.ToString())
                        ucItem = new UCMove(UCMove.DirectionEnum.Reverse);
                    else if (item.type == FormRoboScratch.ControlTypeEnum.Stop.ToString())
                        ucItem = new UCStop();
                    else if (item.type == FormRoboScratch.ControlTypeEnum.Right.ToString())
                        ucItem = new UCTurn(UCTurn.DirectionEnum.Right);
                    else if (item.type == FormRoboScratch.ControlTypeEnum.Left.ToString())
                        ucItem = new UCTurn(UCTurn.DirectionEnum.Left);
                    else if (item.type == FormRoboScratch.ControlTypeEnum.PlaySound.ToString())
                        ucItem = new UCPlaySound();
                    else if (item.type == FormRoboScratch.ControlTypeEnum.PlaySoundWait.ToString())
                        ucItem = new UCPlaySoundWait();
                    else if (item.type == FormRoboScratch.ControlTypeEnum.RGBAnimator.ToString())
                        ucItem = new UCRGBAnimate();
                    else if (item.type == FormRoboScratch.ControlTypeEnum.RoboScratchModule.ToString())
                        ucItem = new UCRoboScratchModule(item.Str1);
                    else if (item.type == FormRoboScratch.ControlTypeEnum.Servos.ToString())
                        ucItem = new UCServos();
                    else if (item.type == FormRoboScratch.ControlTypeEnum.Sleep.ToString())
                        ucItem = new UCSleep();
                    else if (item.type == FormRoboScratch.ControlTypeEnum.SoundStop.ToString())
                        ucItem = new UCSoundStop();

                    // An unrecognised type ends the load with an error alert rather than skipping
                    // the item.
                    if (ucItem == null)
                        throw new Exception("This object isn't supported for loading. Report this to Tortarex. Type: " + item.ToString());

                    // Settings go in first, then the saved layout bounds, and each control is
                    // appended in file order.
                    ucItem.SetConfiguration(item);
                    ucItem._Bounds = item.Bounds;

                    FormRoboScratch._STATE_HISTORY.Add(ucItem);
                }

                // The name is recorded only after every item has loaded; FormSave then offers it
                // as the default name.
                FormRoboScratch._FILENAME = btn.Name;
                await Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                // Errors from reading, parsing or building controls all end up here, and the page
                // stays open.
                await DisplayAlert("Error", ex.Message, "OK");
                return;
            }
        }

        async void btnManage_Clicked(object sender, EventArgs e)
        {
            // FormDelete is pushed on top of this page, so its Back button returns here.
            await Navigation.PushAsync(new FormDelete());
        }

        async void btnBack_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
