/*
 * Builds a page with a joystick and one button per configured auto-position action, and keeps one
 * static AutoPositionService that the page, movement events and script commands all share. Init
 * must run first: it stores the configuration the constructor reads, creates the service, hooks
 * the service's events and the movement manager's events, and clears the script variables. Deinit
 * undoes this. Joystick direction and speed changes become service speed and direction actions.
 * The service's events write the frame, action and running variables and start the configured
 * scripts, and SendCommand maps text commands onto the same service.
 */
using ARC.Forms.UC;
using ARC.Forms.UIHelpers;
using System;
using TALBEREL;
using Xamarin.Forms;
using System.Linq;
using ARC.Scripting;
using ARC.Services.AutoPosition;
using ARC.Config;

namespace ARC.Forms
{
    public class FormAutoPositionMovement : FormMaster
    {
        /// <summary>
        /// Shared by every instance of the page and by the static handlers; Init sets it and Deinit
        /// clears it, so it is null before Init and after Deinit.
        /// </summary>
        static volatile AutoPositionService _autoPosition;
        /// <summary>
        /// Configuration stored by Init. The constructor, Button2_Clicked and the action and frame
        /// lookups in SendCommand read it rather than a configuration passed to them.
        /// </summary>
        private static ConfigurationFormV2 _cf;

        public FormAutoPositionMovement()
        {
            UILabel lblTitle = new UILabel("Auto Position", NamedSize.Large);
            lblTitle.FontAttributes = FontAttributes.Bold;
            lblTitle.HorizontalOptions = LayoutOptions.CenterAndExpand;
            mainLayout.Children.Add(lblTitle);

            UIButtonButtonRow rowerUp = new UIButtonButtonRow("Back", "Pose View");
            rowerUp.HorizontalOptions = LayoutOptions.Start;
            rowerUp.Button1.Clicked += btnBack_Clicked;
            rowerUp.Button2.Clicked += Button2_Clicked;
            mainLayout.Children.Add(rowerUp);

            
            StackLayout viewLayout = new StackLayout();

            viewLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            viewLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            viewLayout.Orientation = StackOrientation.Horizontal;

            viewLayout.Children.Add(new UCJoystickWithButtons());

            WrapLayout wrapLayout = new WrapLayout();


            // Reads the static _cf, so Init must have run before this page is created. Buttons are
            // sorted by title, and each stores its action's GUID in Name for bt_Clicked.
            foreach (var action in _cf.AutoPositioner.AutoPositionConfig.Actions.OrderBy((m) => { return m.Title; }))
            {
                UIButton btn = new UIButton(action.Title + " •");
                btn.BackgroundColor = Color.White;
                btn.TextColor = Constants.COLOR_BLUE;
                btn.Name = action.GUID;
                btn.Clicked += bt_Clicked;
                wrapLayout.Children.Add(btn);
            }

            ScrollView scroll = new ScrollView();
            scroll.Content = wrapLayout;
            viewLayout.Children.Add(scroll);

            mainLayout.Children.Add(viewLayout);
            Content = mainLayout;
           
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }



        /// <summary>
        /// Returns the shared service, or null before Init or after Deinit.
        /// </summary>
        public static AutoPositionService GetAutoPositionService
        {
            get
            {
                return _autoPosition;
            }
        }
        /// <summary>
        /// Removes the movement handlers before disposing, so no movement event reaches them once
        /// the field is null. Removing a handler that was never added has no effect, so calling
        /// this before Init or twice is allowed.
        /// </summary>
        public static void Deinit()
        {
            TALBERELManager.MovementManager.OnMovement2 -= MovementManager_OnMovement2;
            TALBERELManager.MovementManager.OnSpeedChanged -= MovementManager_OnSpeedChanged;

            if (_autoPosition != null)
            {
                _autoPosition.Dispose();
                _autoPosition = null;
            }
        }
        /// <summary>
        /// Config is assigned before RequireInit and before the movement events are subscribed, so
        /// the service already has its actions when the first joystick event arrives.
        /// </summary>
        public static void Init(ConfigurationFormV2 cf)
        {
            _cf = cf;

            _autoPosition = new AutoPositionService(cf.Title);
            _autoPosition.Config = cf.AutoPositioner.AutoPositionConfig;

            _autoPosition.OnComplete += T_OnComplete;
            _autoPosition.OnStartAction += T_OnStartAction;
            _autoPosition.OnStartFrame += T_OnStartFrame;

            _autoPosition.RequireInit();

            TALBERELManager.MovementManager.OnMovement2 += MovementManager_OnMovement2;
            TALBERELManager.MovementManager.OnSpeedChanged += MovementManager_OnSpeedChanged;

            // Sets the frame and action variables to empty and the running flag to false, so
            // scripts see an idle state before any action starts.
            VariableManager.SetVariable(cf.AutoPositioner.AutoPositionConfig.VariableFrame, string.Empty);
            VariableManager.SetVariable(cf.AutoPositioner.AutoPositionConfig.VariableAction, string.Empty);
            VariableManager.SetVariable(cf.AutoPositioner.AutoPositionConfig.VariableIsRunning, false);
        }
        private void Button2_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Pushes the realtime pose page for the stored configuration onto the main menu's
                // navigation stack, on the UI thread.
                await FormMainMenu._NavigationPage.CurrentPage.Navigation.PushAsync(new FormAutoPositionRealtimePose(_cf));
            });
        }

        private void btnBack_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
        private void bt_Clicked(object sender, EventArgs e)
        {
            UIButton btn = (UIButton)sender;
            // Name holds the action GUID set in the constructor.
            _autoPosition.ExecAction(btn.Name);
        }


        /// <summary>
        /// Every movement event first sets the service speed to the faster side; for example, 120
        /// on the left and 200 on the right give 200.
        /// </summary>
        private static void MovementManager_OnMovement2(MovementManager.MovementDirectionEnum direction, byte speedLeft, byte speedRight)
        {
            byte largest = Math.Max(speedLeft, speedRight);
            _autoPosition.SetSpeed(largest);

            // Stop always forwards a Stop action. Each other listed direction starts its action
            // only when GetLastDirection does not already report that direction, so repeated
            // events do not restart it. Any other direction only updates the speed.
            switch (direction)
            {
                default:
                    break;
                case MovementManager.MovementDirectionEnum.Stop:
                    _autoPosition.ExecAction(AutoPositionAction.ActionTypeEnum.Stop);
                    break;
                case MovementManager.MovementDirectionEnum.Forward:
                    {
                        if (TALBERELManager.MovementManager.GetLastDirection != MovementManager.MovementDirectionEnum.Forward)
                        {
                            _autoPosition.ExecAction(AutoPositionAction.ActionTypeEnum.Forward);
                        }
                    }
                    break;
                case MovementManager.MovementDirectionEnum.Right:
                    {
                        if (TALBERELManager.MovementManager.GetLastDirection != MovementManager.MovementDirectionEnum.Right)
                        {
                            _autoPosition.ExecAction(AutoPositionAction.ActionTypeEnum.Right);
                        }
                    }
                    break;
                case MovementManager.MovementDirectionEnum.Reverse:
                    {
                        if (TALBERELManager.MovementManager.GetLastDirection != MovementManager.MovementDirectionEnum.Reverse)
                        {
                            _autoPosition.ExecAction(AutoPositionAction.ActionTypeEnum.Reverse);
                        }
                    }
                    break;
                case MovementManager.MovementDirectionEnum.Left:
                    {
                        if (TALBERELManager.MovementManager.GetLastDirection != MovementManager.MovementDirectionEnum.Left)
                        {
                            _autoPosition.ExecAction(AutoPositionAction.ActionTypeEnum.Left);
                        }
                    }
                    break;
            }
        }
        private static void MovementManager_OnSpeedChanged(int speedLeft, int speedRight)
        {
            // Both sides are cast to byte before the larger is taken; for example, 80 and 150 give
            // 150.
            byte largest = Math.Max((byte)speedLeft, (byte)speedRight);
            _autoPosition.SetSpeed(largest);
        }


        /// <summary>
        /// Records the frame title and marks the service running, then starts the frame's own
        /// script, if it has one, on an executor named after the service plus " Frame".
        /// </summary>
        private static void T_OnStartFrame(AutoPositionService sender, AutoPositionFrame frame, AutoPositionActionFrame actionFrame)
        {
            VariableManager.SetVariable(sender.Config.VariableFrame, frame.Title);
            VariableManager.SetVariable(sender.Config.VariableIsRunning, true);

            if (actionFrame.Script != string.Empty)
            {
                ScriptManager.GetExecutor(sender.Name + " Frame").StartScriptASync(actionFrame.ScriptDefinition);
            }
        }

        private static void T_OnStartAction(AutoPositionService sender, AutoPositionAction action)
        {

            VariableManager.SetVariable(sender.Config.VariableAction, action.Title);
            VariableManager.SetVariable(sender.Config.VariableIsRunning, true);

            // The service-wide start script runs on the executor named after the service, and the
            // action script runs on a separate " Action" executor, so the two start independently.
            if (sender.Config.ScriptStartDef.ToString() != string.Empty)
            {
                ScriptManager.GetExecutor(sender.Name).StartScriptASync(sender.Config.ScriptStartDef);
            }

            if (action.Script != string.Empty)
            {
                ScriptManager.GetExecutor(sender.Name + " Action").StartScriptASync(action.ScriptDefinition);
            }
        }

        private static void T_OnComplete(AutoPositionService sender)
        {


            // Only the running flag is cleared; the last frame and action titles stay in their
            // variables. The end script, when set, runs on the same executor as the start script.
            VariableManager.SetVariable(sender.Config.VariableIsRunning, false);

            if (sender.Config.ScriptEndDef.ToString() != string.Empty)
            {
                ScriptManager.GetExecutor(sender.Name).StartScriptASync(sender.Config.ScriptEndDef);
            }
        }



        /// <summary>
        /// Any failure is caught below and logged with its message, so callers never see an
        /// exception. This covers a missing parameter, bad number text or an unknown command.
        /// Action and frame lookups use the configuration stored by Init, and cf is only passed to
        /// the pose page.
        /// </summary>
        public static void SendCommand(ConfigurationFormV2 cf, string windowCommand, params string[] values)
        {
            try
            {
                #region AutoPositionStop

                if (windowCommand.Equals(ControlCommands.AutoPositionStop, StringComparison.OrdinalIgnoreCase))
                {
                    _autoPosition.Stop();
                }

                #endregion

                #region AutoPositionAction

                else if (windowCommand.Equals(ControlCommands.AutoPositionAction, StringComparison.OrdinalIgnoreCase))
                {
                    // Exactly one value, the action title, is accepted.
                    if (values.Length != 1)
                    {
                        throw new Exception("AutoPositionAction command requires the Action name as a parameter");
                    }

                    string actionName = values[0];

                    // GetActionByTitle resolves the title, and the action's GUID is what the
                    // service runs.
                    _autoPosition.ExecAction(_cf.AutoPositioner.AutoPositionConfig.GetActionByTitle(actionName).GUID);
                }

                #endregion

                #region AutoPositionFrame

                else if (windowCommand.Equals(ControlCommands.AutoPositionFrame, StringComparison.OrdinalIgnoreCase))
                {
                    if (values.Length < 1)
                    {
                        throw new Exception("AutoPositionFrame command requires the Frame name as a parameter");
                    }

                    string frameName = values[0];

                    // Defaults for the optional speed, acceleration and padding values. For
                    // example, values {"Sit", "80"} give speed 80, accel 1 and padding -1.
                    int speed = 50;
                    int accel = 1;
                    int padding = -1;

                    if (values.Length > 1)
                    {
                        // Convert.ToInt16 throws on text that is not a number or lies outside the
                        // 16-bit range, and the catch below logs it.
                        speed = Convert.ToInt16(values[1]);
                    }
                    if (values.Length > 2)
                    {
                        accel = Convert.ToInt16(values[2]);
                    }
                    if (values.Length > 3)
                    {
                        padding = Convert.ToInt16(values[3]);
                    }

                    // The frame title is resolved to a frame whose GUID the service moves to with
                    // the chosen speed, acceleration and padding.
                    _autoPosition.MoveToFrame(_cf.AutoPositioner.AutoPositionConfig.GetFrameByTitle(frameName).GUID, speed, accel, padding);
                }

                #endregion

                #region AutoPositionFrameJump

                else if (windowCommand.Equals(ControlCommands.AutoPositionFrameJump, StringComparison.OrdinalIgnoreCase))
                {
                    // A jump takes only the frame title and passes just the frame GUID, with no
                    // speed, acceleration or padding.
                    if (values.Length != 1)
                    {
                        throw new Exception("AutoPositionFrameJump command requires the Frame name as a parameter");
                    }

                    string frameName = values[0];

                    _autoPosition.MoveImmediate(_cf.AutoPositioner.AutoPositionConfig.GetFrameByTitle(frameName).GUID);
                }

                #endregion

                #region ShowAutoPositionPose

                else if (windowCommand.Equals(ControlCommands.ShowAutoPositionPose, StringComparison.OrdinalIgnoreCase))
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await FormMainMenu._NavigationPage.CurrentPage.Navigation.PushAsync(new FormAutoPositionRealtimePose(cf));
                    });
                }

                #endregion

                else
                {
                    // Command names are compared ignoring case. Any other name reaches here and is
                    // logged as unsupported.
                    throw new Exception("Unsupported command: " + windowCommand);
                }
            }
            catch (Exception ex)
            {
                TALBERELManager.Log("AutoPosition Control Error: {0}", ex.Message);
            }
        }
    }
}
