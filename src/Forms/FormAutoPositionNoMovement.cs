/*
 * Builds a page for one configuration with a joystick, a Stop button and one button per configured
 * action. It keeps a static list of AutoPositionService objects, one per configuration title.
 * GetAutoPosition finds a service by title, ignoring case, or creates and registers one with its
 * start and complete handlers, so the page buttons and SendCommand share one service per title.
 * The handlers write the frame, action and running variables and start the configured scripts.
 * ClearAutoPositionList disposes every cached service and empties the list.
 */
using ARC.Config;
using ARC.Forms.UC;
using ARC.Forms.UIHelpers;
using ARC.Scripting;
using ARC.Services.AutoPosition;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;


namespace ARC.Forms
{
    public class FormAutoPositionNoMovement : FormMaster
    {
        /// <summary>
        /// Cache shared by all pages and SendCommand calls; entries stay until
        /// ClearAutoPositionList.
        /// </summary>
        private volatile static List<AutoPositionService> _autoPositions = new List<AutoPositionService>();

        /// <summary>
        /// Per-page configuration whose title selects the cached service.
        /// </summary>
        private ConfigurationFormV2 _cf;


        public FormAutoPositionNoMovement(ConfigurationFormV2 cf)
        {
            _cf = cf;

            UILabel lblTitle = new UILabel(_cf.Title, NamedSize.Large);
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

            // The Stop button is added first, ahead of the action buttons sorted by title.
            UIButton btnStop = new UIButton("Stop •");
            btnStop.BackgroundColor = Color.White;
            btnStop.TextColor = Color.Red;
            btnStop.Clicked += BtnStop_Clicked;
            wrapLayout.Children.Add(btnStop);

            foreach (var action in _cf.AutoPositioner.AutoPositionConfig.Actions.OrderBy((m) => { return m.Title; }))
            {
                UIButton btn = new UIButton(action.Title + " •");
                btn.BackgroundColor = Color.White;
                btn.TextColor = Constants.COLOR_BLUE;
                // Stores the action GUID for bt_Clicked to pass to the service.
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

        private void BtnStop_Clicked(object sender, EventArgs e)
        {
            // Looks the service up on every click instead of keeping a reference, so after
            // ClearAutoPositionList a new service is created for this title.
            var autoPositionService = GetAutoPosition(_cf);
            autoPositionService.Stop();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private void Button2_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {               
                await FormMainMenu._NavigationPage.CurrentPage.Navigation.PushAsync(new FormAutoPositionRealtimePose(_cf));
            });
        }

        private void bt_Clicked(object sender, EventArgs e)
        {
            UIButton btn = (UIButton)sender;
            var autoPositionService = GetAutoPosition(_cf);

            // Name holds the action GUID set in the constructor.
            autoPositionService.ExecAction(btn.Name);
        }
        private void btnBack_Clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }


        /// <summary>
        /// Disposes each service before clearing, so later lookups create new services with their
        /// own handler subscriptions.
        /// </summary>
        public static void ClearAutoPositionList()
        {
            foreach (var item in _autoPositions)
            {
                item.Dispose();
            }

            _autoPositions.Clear();
        }
        public static AutoPositionService GetAutoPosition(ConfigurationFormV2 cf)
        {
            foreach (var item in _autoPositions)
            {
                // Matches on Name, the title the service was created with, ignoring case; for
                // example, titles "Arm" and "ARM" share one service.
                if (item.Name.Equals(cf.Title, StringComparison.OrdinalIgnoreCase))
                {
                    return item;
                }
            }

            AutoPositionService as1 = new AutoPositionService(cf.Title);
            as1.Config = cf.AutoPositioner.AutoPositionConfig;

            // Handlers are attached only here, at creation, so a cached service is never
            // subscribed twice.
            as1.OnComplete += T_OnComplete;
            as1.OnStartAction += T_OnStartAction;
            as1.OnStartFrame += T_OnStartFrame;

            _autoPositions.Add(as1);
            return as1;
        }

        
        /// <summary>
        /// Writes the frame title and the running flag to the variables named in the service's
        /// config. It then starts the frame script, if set, on an executor named after the service
        /// plus " Frame".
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

        /// <summary>
        /// Writes the action title and running flag. It then starts the config's start script on
        /// the service's own executor and the action's script on a separate " Action" executor.
        /// </summary>
        private static void T_OnStartAction(AutoPositionService sender, AutoPositionAction action)
        {

            VariableManager.SetVariable(sender.Config.VariableAction, action.Title);
            VariableManager.SetVariable(sender.Config.VariableIsRunning, true);

            if (sender.Config.ScriptStartDef.ToString() != string.Empty)
            {
                ScriptManager.GetExecutor(sender.Name).StartScriptASync(sender.Config.ScriptStartDef);
            }

            if (action.Script != string.Empty)
            {
                ScriptManager.GetExecutor(sender.Name + " Action").StartScriptASync(action.ScriptDefinition);
            }
        }

        /// <summary>
        /// Clears only the running flag and runs the end script, if set, on the same executor as
        /// the start script.
        /// </summary>
        private static void T_OnComplete(AutoPositionService sender)
        {

            
            VariableManager.SetVariable(sender.Config.VariableIsRunning, false);

            if (sender.Config.ScriptEndDef.ToString() != string.Empty)
            {
                ScriptManager.GetExecutor(sender.Name).StartScriptASync(sender.Config.ScriptEndDef);
            }
        }



        /// <summary>
        /// Resolves or creates the service for cf before the command is checked, so even an
        /// unsupported command adds a service for that title. Every exception is caught below and
        /// logged with its message.
        /// </summary>
        public static void SendCommand(ConfigurationFormV2 cf, string windowCommand, params string[] values)
        {
            try
            {
                var autoPosition = GetAutoPosition(cf);

                #region AutoPositionStop

                if (windowCommand.Equals(ControlCommands.AutoPositionStop, StringComparison.OrdinalIgnoreCase))
                {
                    autoPosition.Stop();
                }

                #endregion

                #region AutoPositionAction

                else if (windowCommand.Equals(ControlCommands.AutoPositionAction, StringComparison.OrdinalIgnoreCase))
                {
                    // Accepts one or two values: the action title and, optionally, a speed.
                    if (values.Length == 0)
                    {
                        throw new Exception("AutoPositionAction command requires the Action name as a parameter");
                    }

                    if (values.Length > 2)
                    {
                        throw new Exception("AutoPositionAction command requires the Action name and optionally the speed as a parameter");
                    }

                    string actionName = values[0];

                    if (values.Length == 2)
                    {
                        // Convert.ToByte rejects text outside 0–255 or not numeric. RemapScalar
                        // rescales the value from the 0–100 range to 0–255, and the speed is set
                        // before the action starts.
                        byte speed = (byte)TALBEREL.Functions.RemapScalar(Convert.ToByte(values[1]), 0, 100, 0, 255);
                        autoPosition.SetSpeed(speed);
                    }
                    // The action is looked up in the service's own Config, which came from the
                    // configuration that first created it.
                    autoPosition.ExecAction(autoPosition.Config.GetActionByTitle(actionName).GUID);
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

                    // Defaults for the optional speed, acceleration and padding values. Each given
                    // value goes through Convert.ToInt16, which throws on bad text.
                    int speed = 50;
                    int accel = 1;
                    int padding = -1;

                    if (values.Length > 1)
                    {
                        speed = Convert.ToInt16(values[1]);
                    }
                    if (values.Length > 2)
                    {
                        accel = Convert.ToInt16(values[2]);
                    }
                    if(values.Length > 3)
                    {
                        padding = Convert.ToInt16(values[3]);
                    }

                    // Frames are also looked up in the service's Config, not in cf directly.
                    AutoPositionFrame frame = autoPosition.Config.GetFrameByTitle(frameName);
                    autoPosition.MoveToFrame(frame.GUID, speed, accel, padding);
                }

                #endregion

                #region AutoPositionFrameJump

                else if (windowCommand.Equals(ControlCommands.AutoPositionFrameJump, StringComparison.OrdinalIgnoreCase))
                {
                    // A jump takes exactly one value, the frame title, and passes only its GUID to
                    // MoveImmediate.
                    if (values.Length != 1)
                    {
                        throw new Exception("AutoPositionFrameJump command requires the Frame name as a parameter");
                    }

                    string frameName = values[0];

                    AutoPositionFrame frame = autoPosition.Config.GetFrameByTitle(frameName);
                    autoPosition.MoveImmediate(frame.GUID);
                }

                #endregion

                #region ShowAutoPositionPose

                else if (windowCommand.Equals(ControlCommands.ShowAutoPositionPose, StringComparison.OrdinalIgnoreCase))
                {
                    // Opens the pose page for cf through the main menu's navigation stack, on the
                    // UI thread.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await FormMainMenu._NavigationPage.CurrentPage.Navigation.PushAsync(new FormAutoPositionRealtimePose(cf));
                    });
                }

                #endregion

                else
                {
                    // Command names are compared ignoring case. Any other name is logged as
                    // unsupported by the catch below.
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
