/*
 * Hosts a Blockly editor in a hybrid web view, with a side menu of buttons and an optional camera
 * preview. Once the web page finishes loading, updateObjects collects commands, auto-position
 * actions, soundboard tracks, camera commands and variable names from the app configuration. It
 * writes them into JavaScript globals in the page and then reapplies the stored workspace XML. The
 * static fields carry the workspace XML and a callback mode across pushed pages such as load,
 * save, view and run. On return, OnAppearing reapplies the XML when the mode is LoadCode. Every
 * value embedded in a script passes through escapeJavaScriptString first.
 */
using ARC.Config;
using ARC.Forms.UC;
using ARC.Forms.UIHelpers;
using ARC.Scripting;
using ARC.Services.AutoPosition;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using static TALBEREL.CameraDetection.ColorDetection;

namespace ARC.Forms.Blockly
{
    public class FormBlockly : ContentPage
    {

        UCHybridWebViewer _webView;
        UCCameraViewPort _cameraViewPort;
        /// <summary>
        /// Makes sure index.html is assigned only on the first appearance, so returning from a
        /// pushed page keeps the loaded editor instead of reloading it.
        /// </summary>
        bool _indexPageLoaded;

        /// <summary>
        /// Static, so it outlives this page instance. Back and Save write it, Clear empties it, and
        /// it is pushed back into the editor on every completed navigation and on a LoadCode
        /// return.
        /// </summary>
        public static string _XML_FILESHEET = string.Empty;
        public static string _FILENAME = string.Empty;
        /// <summary>
        /// Set to LoadCode just before FormLoad is pushed. OnAppearing consumes it and resets it to
        /// NA, so only the next return reapplies the XML.
        /// </summary>
        public static CallBackModeEnum _CALLBACKMODE = CallBackModeEnum.NA;

        public FormBlockly()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            // Build the page.
            var layout = new StackLayout();
            layout.BackgroundColor = Color.White;
            layout.Orientation = StackOrientation.Horizontal;
            layout.Padding = new Thickness(0);

            var topMenu = new StackLayout();
            topMenu.Orientation = StackOrientation.Vertical;
            topMenu.Padding = new Thickness(0);

            // BackButton
            var uiBackButton = new UIButton("Back");
            uiBackButton.Text = "Back";
            uiBackButton.BackgroundColor = Constants.COLOR_BLUE;
            uiBackButton.TextColor = Color.White;
            uiBackButton.Clicked += btnBack_Clicked;
            topMenu.Children.Add(uiBackButton);

            // Camera Viewer
            if (FormMainMenu.DoesConfigurationFormTypeExist("CameraDevice"))
            {
                // The existence check above guards the [0] index, and only the first CameraDevice
                // configuration is used.
                _cameraViewPort = new UCCameraViewPort("CameraView", FormMainMenu.GetConfigurationFormByType("CameraDevice")[0], true);
                _cameraViewPort.SizeChanged += _cameraViewPort_SizeChanged;
                // The width is a quarter of the screen and the height is 70% of that width. For a
                // 1280-wide screen that gives 320 by 224.
                _cameraViewPort.WidthRequest = FormMainMenu._SCREEN_SIZE.Width * 0.25;
                _cameraViewPort.MinimumWidthRequest = FormMainMenu._SCREEN_SIZE.Width * 0.25;
                _cameraViewPort.HeightRequest = _cameraViewPort.WidthRequest * 0.7;
                _cameraViewPort.MinimumHeightRequest = _cameraViewPort.WidthRequest * 0.7;

                topMenu.Children.Add(_cameraViewPort);
            }

            // StartButton
            var uiStartButton = new UIButton("Start");
            uiStartButton.TextColor = Color.White;
            uiStartButton.BackgroundColor = Color.Green;
            uiStartButton.Clicked += btnStart_Clicked;
            topMenu.Children.Add(uiStartButton);

            var scrollMenu = new StackLayout();
            scrollMenu.Orientation = StackOrientation.Vertical;
            scrollMenu.HorizontalOptions = LayoutOptions.Fill;

            // View Code
            var uiBtnViewCode = new UIButton("Code");
            uiBtnViewCode.TextColor = Color.White;
            uiBtnViewCode.BackgroundColor = Constants.COLOR_BLUE;
            uiBtnViewCode.Clicked += BtnViewCode_Clicked;
            scrollMenu.Children.Add(uiBtnViewCode);

            var uiBtnClear = new UIButton("Clear");
            uiBtnClear.TextColor = Color.White;
            uiBtnClear.BackgroundColor = Constants.COLOR_BLUE;
            uiBtnClear.Clicked += BtnClear_Clicked;
            scrollMenu.Children.Add(uiBtnClear);

            var uiBtnLoad = new UIButton("Load");
            uiBtnLoad.TextColor = Color.White;
            uiBtnLoad.BackgroundColor = Constants.COLOR_BLUE;
            uiBtnLoad.Clicked += btnLoad_Clicked;
            scrollMenu.Children.Add(uiBtnLoad);

            var uiBtnSave = new UIButton("Save");
            uiBtnSave.TextColor = Color.White;
            uiBtnSave.BackgroundColor = Constants.COLOR_BLUE;
            uiBtnSave.Clicked += btnSave_Clicked;
            scrollMenu.Children.Add(uiBtnSave);

            var scrollWrapper = new ScrollView();
            scrollWrapper.Orientation = ScrollOrientation.Vertical;
            scrollWrapper.Padding = new Thickness(0);
            scrollWrapper.Content = scrollMenu;

            topMenu.Children.Add(scrollWrapper);
            layout.Children.Add(topMenu);

            _webView = new UCHybridWebViewer();
            _webView.HorizontalOptions = LayoutOptions.FillAndExpand;
            _webView.VerticalOptions = LayoutOptions.FillAndExpand;
            _webView.Navigated += _webView_Navigated;
            layout.Children.Add(_webView);

            Content = layout;
        }


        protected override void OnAppearing()
        {
            try
            {
                if (!_indexPageLoaded)
                {
                    // Assigning the source makes the web view navigate, and the Navigated handler
                    // then pushes all lists into the page.
                    _webView.Source = new UrlWebViewSource { Url = @"file:///android_asset/Blockly/index.html" };
                    _indexPageLoaded = true;
                }
                else
                {
                    // here we are returning from code form form.

                    if (_CALLBACKMODE == CallBackModeEnum.LoadCode)
                    {
                        // Reapplies whatever _XML_FILESHEET holds when this page is shown again
                        // after FormLoad.
                        setWorkspaceXML(_XML_FILESHEET);
                    }

                    _CALLBACKMODE = CallBackModeEnum.NA;
                }

                if (_cameraViewPort != null)
                {
                    // The camera is started on every appearance and stopped in OnDisappearing, so
                    // it runs only while this page is visible.
                    _cameraViewPort.StartCamera();
                }

            }
            catch (Exception ex)
            {
                // Exceptions become an alert queued on the main thread, and base.OnAppearing still
                // runs afterwards.
                Device.BeginInvokeOnMainThread(
                async () =>
                {
                    await DisplayAlert("Error on Appearing", ex.Message, "Ok");
                });
            }

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            try
            {
                if (_cameraViewPort != null)
                {
                    _cameraViewPort.StopCamera();
                }
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(
                async () =>
                {
                    await DisplayAlert("Error on Disappearing", ex.Message, "Ok");
                });
            }

            base.OnDisappearing();
        }



        private void _cameraViewPort_SizeChanged(object sender, EventArgs e)
        {
            try
            {
                // Recomputes the minimum height from the minimum width at the same 0.7 ratio used
                // in the constructor.
                _cameraViewPort.MinimumHeightRequest = _cameraViewPort.MinimumWidthRequest * 0.7;
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(
                async () =>
                {
                    await DisplayAlert("Camera Size Change Error", ex.Message, "Ok");
                });
            }
        }


        private void _webView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // Runs after every completed navigation of the web view, including the first load of
            // index.html, so the page receives fresh lists each time.
            updateObjects();
        }

        private void updateObjects()
        {
            var autoPositionsLoop = new List<AutoPositionDescriptor>();
            var autoPositionsNoLoop = new List<AutoPositionDescriptor>();
            var controlCommands = new List<ControlCommandDescriptor>();
            var soundBoards = new List<SoundBoardDescriptor>();
            var cameraCommands = new List<string>();
            string cameraDevice = string.Empty;

            // Each configuration form can add to several lists. The control-command block below is
            // independent of the later if/else-if chain, so a Soundboardv4 form contributes both
            // control commands and sound tracks.
            foreach (var item in FormMainMenu._APP_CONFIG.ConfigurationFormList)
            {
                #region Control Commands
                // Any form type that is not a camera or auto-position form enters this block.
                // Types not matched below keep the empty array and add no commands.
                if (item.FormType != "CameraDevice" & item.FormType != "AutoPosition" & item.FormType != "AutoPositionNoMovement")
                {
                    object[] supportedCommands = new object[0];
                    if (item.FormType == "RGBAnimator")
                    {
                        supportedCommands = FormRGBAnimator.GetSupportedControlCommands(item);
                    }
                    else if (item.FormType == "Script")
                    {
                        supportedCommands = FormScript.GetSupportedControlCommands();
                    }
                    else if (item.FormType == "Soundboard")
                    {
                        supportedCommands = FormSoundBoard.GetSupportedControlCommands(item);
                    }
                    else if (item.FormType == "Soundboardv4")
                    {
                        supportedCommands = FormSoundBoardEZBv4.GetSupportedControlCommands(item);
                    }

                    // Commands are sorted alphabetically so the dropdown order in the page is
                    // stable for each control.
                    var orderedCommands = Common.ObjectArrayToStringArray(supportedCommands).OrderBy(m => m).ToArray();
                    foreach (string command in orderedCommands)
                    {
                        // skip commands that have data value as they need to be processed from a callback control.
                        if (!command.Contains('['))
                        {
                            controlCommands.Add(new ControlCommandDescriptor(item.Title, command));
                        }
                    }
                }

                #endregion

                #region Auto Positions
                // Both auto-position types are handled identically. Every action goes to the loop
                // list, and only non-repeating actions go to the no-loop list.
                if (item.FormType == "AutoPosition")
                {
                    foreach (var action in item.AutoPositioner.AutoPositionConfig.Actions.OrderBy(m => m.Title).ToArray())
                    {
                        // For actions "Wave" (repeats) and "Sit", the loop list gets Sit and Wave,
                        // while the no-loop list gets only Sit.
                        if (!action.Repeats)
                        {
                            autoPositionsNoLoop.Add(new AutoPositionDescriptor(item.Title, action.Title));
                        }

                        autoPositionsLoop.Add(new AutoPositionDescriptor(item.Title, action.Title));
                    }
                }
                else if (item.FormType == "AutoPositionNoMovement")
                {
                    foreach (var action in item.AutoPositioner.AutoPositionConfig.Actions.OrderBy(m => m.Title).ToArray())
                    {
                        if (!action.Repeats)
                        {
                            autoPositionsNoLoop.Add(new AutoPositionDescriptor(item.Title, action.Title));
                        }

                        autoPositionsLoop.Add(new AutoPositionDescriptor(item.Title, action.Title));
                    }
                }

                #endregion

                #region Sounds

                else if (item.FormType == "Soundboardv4")
                {

                    for (int i = 0; i < item.SoundBoardv4.SoundBoardList.Length; i++)
                    {
                        // The loop index is sent as the track number, so it matches the track's
                        // position in SoundBoardList.
                        soundBoards.Add(new SoundBoardDescriptor(item.Title, item.SoundBoardv4.SoundBoardList[i].Filename, i));
                    }
                }

                #endregion

                #region Camera Commands

                else if (item.FormType == "CameraDevice")
                {
                    // If several camera devices are configured, the last one in the list sets the
                    // name.
                    cameraDevice = item.Title;

                    // Camera commands are filtered on a comma, unlike the '[' test applied to
                    // control commands.
                    var orderedCommands = Common.ObjectArrayToStringArray(UCCameraViewPort.GetSupportedControlCommands()).OrderBy(m => m).ToArray();
                    foreach (string command in orderedCommands)
                    {
                        // skip commands that have data value as they need to be processed from a callback control.
                        if (!command.Contains(','))
                        {
                            cameraCommands.Add(command);
                        }
                    }


                }

                #endregion
            }


            // Each setter is async void, so these calls are started in order but not awaited.
            // setWorkspaceXML is issued without waiting for them to finish.
            setAutoPositionsLoop(autoPositionsLoop.ToArray());
            setAutoPositionsNoLoop(autoPositionsNoLoop.ToArray());
            setCameraDevice(cameraDevice);
            setSoundBoards(soundBoards.ToArray());
            setControlCommands(controlCommands.ToArray());
            setCameraCommands(cameraCommands.ToArray());
            var variables = new List<string>();
            // Takes an array snapshot of the variables and orders the names by key before sending.
            foreach (var item in VariableManager.Variables.ToArray().OrderBy(m => m.Key))
            {
                variables.Add(item.Key);
            }
            setVariableList(variables.ToArray());

            // Restores the stored workspace after the lists are issued. When nothing has been
            // stored yet, an empty string is passed.
            setWorkspaceXML(_XML_FILESHEET);
        }

        private async void BtnClear_Clicked(object sender, EventArgs e)
        {
            // The workspace and the stored XML are cleared only if the user confirms.
            bool answer = await DisplayAlert("Clear Workspace", "Are you sure?", "Yes", "No");
            if (answer)
            {
                clearWorkspace();
            }
        }

        private async void BtnViewCode_Clicked(object sender, EventArgs e)
        {
            string xmlCode = await _webView.EvaluateJavascript("showCode();");
            xmlCode = xmlCode.Replace(@"\u003C", "<");
            await Navigation.PushAsync(new FormViewCode(xmlCode));
        }

        private async void btnStart_Clicked(object sender, EventArgs e)
        {
            string xmlCode = await _webView.EvaluateJavascript("showCode();");
            xmlCode = xmlCode.Replace(@"\u003C", "<");
            await Navigation.PushAsync(new FormRunCode(xmlCode));
        }

        private async void btnBack_Clicked(object sender, EventArgs e)
        {
            // back button is pressed. Save the current XML content for the next time the window is opened.
            string xml = await _webView.EvaluateJavascript("getWorkspaceXML();");
            _XML_FILESHEET = xml;
            await Navigation.PopAsync();
        }
        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            // Keep the current XML content before opening the save form.
            string xml = await _webView.EvaluateJavascript("getWorkspaceXML();");
            xml = xml.Replace(@"\u003C", "<");
            _XML_FILESHEET = xml;
            // The XML is placed in the static field before FormSave is pushed, making it available
            // to other forms.
            await Navigation.PushAsync(new FormSave());
        }

        private async void btnLoad_Clicked(object sender, EventArgs e)
        {
            // Must be set before the push, because OnAppearing checks it when this page reappears.
            _CALLBACKMODE = CallBackModeEnum.LoadCode;
            await Navigation.PushAsync(new FormLoad());
        }

        /// <summary>
        /// Carries a control title and an action title for the auto-position block dropdowns.
        /// </summary>
        public class AutoPositionDescriptor
        {
            public string ControlName;
            public string Action;
            public AutoPositionDescriptor(string controlName, string action)
            {
                ControlName = controlName;
                Action = action;
            }
        }
        /// <summary>
        /// Carries a control title, a track file name and that track's index in the soundboard
        /// list.
        /// </summary>
        public class SoundBoardDescriptor
        {
            public string ControlName;
            public string Track;
            public int TrackNumber;
            public SoundBoardDescriptor(string controlName, string track, int trackNumber)
            {
                ControlName = controlName;
                Track = track;
                TrackNumber = trackNumber;
            }
        }
        /// <summary>
        /// Carries a control title and one of its sorted command strings.
        /// </summary>
        public class ControlCommandDescriptor
        {
            public string ControlName;
            public string Command;
            public ControlCommandDescriptor(string controlName, string command)
            {
                ControlName = controlName;
                Command = command;
            }
        }

        /// <summary>
        /// Tells OnAppearing whether the return from a pushed page should reapply the stored XML.
        /// </summary>
        public enum CallBackModeEnum
        {
            NA,
            LoadCode
        }

        private async void setAutoPositionsNoLoop(AutoPositionDescriptor[] positionNames)
        {
            // An empty list returns without sending any script, so the page's array keeps whatever
            // it held.
            if (positionNames.Length == 0)
            {
                return;
            }

            var sb = new StringBuilder();

            for (int i = 0; i < positionNames.Length; i++)
            {
                // Entry i becomes [label, value], where the value joins index, control and action
                // with "-|-". For i=0, control "Arm" and action "Wave", the script is
                // autoPositionsNoLoop[0] = ["Wave", "0-|-Arm-|-Wave"].
                sb.AppendFormat("autoPositionsNoLoop[{0}] = [\"{2}\", \"{0}-|-{1}-|-{2}\"];", i, escapeJavaScriptString(positionNames[i].ControlName), escapeJavaScriptString(positionNames[i].Action));
            }

            var result = await _webView.EvaluateJavascript(sb.ToString());
        }
        private async void setAutoPositionsLoop(AutoPositionDescriptor[] positionNames)
        {
            if (positionNames.Length == 0)
            {
                return;
            }

            var sb = new StringBuilder();

            for (int i = 0; i < positionNames.Length; i++)
            {
                // Same encoding as the no-loop list, but this list also includes repeating
                // actions.
                sb.AppendFormat("autoPositionsLoop[{0}] = [\"{2}\", \"{0}-|-{1}-|-{2}\"];", i, escapeJavaScriptString(positionNames[i].ControlName), escapeJavaScriptString(positionNames[i].Action));
            }

            var result = await _webView.EvaluateJavascript(sb.ToString());
        }

        private async void setSoundBoards(SoundBoardDescriptor[] soundNames)
        {
            if (soundNames.Length == 0)
            {
                return;
            }

            var sb = new StringBuilder();

            for (int i = 0; i < soundNames.Length; i++)
            {
                // Double quotes are stripped before escaping, and the track number is appended as
                // a fourth field. For i=2, control "Sounds", track "a.mp3" and number 2, the
                // script is soundBoards[2] = ["a.mp3", "2-|-Sounds-|-a.mp3-|-2"].
                sb.AppendFormat("soundBoards[{0}] = [\"{2}\", \"{0}-|-{1}-|-{2}-|-{3}\"];", i, escapeJavaScriptString(soundNames[i].ControlName.Replace("\"", "")), escapeJavaScriptString(soundNames[i].Track.Replace("\"", "")), soundNames[i].TrackNumber);
            }

            var result = await _webView.EvaluateJavascript(sb.ToString());
        }
        private async void setCameraCommands(string[] commands)
        {
            if (commands.Length == 0)
            {
                return;
            }

            var sb = new StringBuilder();

            for (int i = 0; i < commands.Length; i++)
            {
                // The command text serves as both label and value, inside single quotes.
                sb.AppendFormat("cameraControlCommands[{0}] = ['{1}', '{1}'];", i, escapeJavaScriptString(commands[i]));
            }

            var result = await _webView.EvaluateJavascript(sb.ToString());
        }
        private async void setControlCommands(ControlCommandDescriptor[] values)
        {
            if (values.Length == 0)
            {
                return;
            }

            var sb = new StringBuilder();

            for (int i = 0; i < values.Length; i++)
            {
                // The label reads "control, command" and the value joins index, control and
                // command with "-|-". For example, controlCommands[0] = ['Script, Start',
                // '0-|-Script-|-Start'].
                sb.AppendFormat("controlCommands[{0}] = ['{1}, {2}', '{0}-|-{1}-|-{2}'];", i, escapeJavaScriptString(values[i].ControlName), escapeJavaScriptString(values[i].Command));
            }

            var result = await _webView.EvaluateJavascript(sb.ToString());
        }
        private async void setCameraDevice(string value)
        {
            // An empty name means no camera device was found, so cameraDeviceName in the page is
            // left unchanged.
            if (value == string.Empty)
            {
                return;
            }

            var result = await _webView.EvaluateJavascript(string.Format("cameraDeviceName = \"{0}\";", escapeJavaScriptString(value)));
        }

        private async void setVariableList(string[] variables)
        {
            if (variables.Length == 0)
            {
                return;
            }

            var sb = new StringBuilder();

            for (int i = 0; i < variables.Length; i++)
            {
                // Builds a comma-separated list of quoted names with '$' removed. For $a and $b
                // this gives 'a','b'.
                if (i == 0)
                {
                    sb.AppendFormat("'{0}'", escapeJavaScriptString(variables[i].Replace("$", "")));
                }
                else
                {
                    sb.AppendFormat(",'{0}'", escapeJavaScriptString(variables[i].Replace("$", "")));
                }
            }

            var result = await _webView.EvaluateJavascript(string.Format("workspace.variableList = [{0}];", sb.ToString()));
        }

        private static string escapeJavaScriptString(string value)
        {
            // A null value becomes an empty string, so callers may pass null names.
            if (value == null)
            {
                return string.Empty;
            }

            var sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (c == '\\' || c == '"' || c == '\'' || c == '<' || c == '>' || c < 0x20 || c == '\u2028' || c == '\u2029')
                {
                    sb.AppendFormat("\\u{0:X4}", (int)c);
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        private async void clearWorkspace()
        {
            // Clears the editor, then empties the stored XML so later navigations do not restore
            // the old workspace.
            var result = await _webView.EvaluateJavascript("var banana = workspace.clear();");
            _XML_FILESHEET = string.Empty;
        }

        private async void setWorkspaceXML(string xml)
        {
            // The XML is escaped and wrapped in single quotes as the argument to the page's
            // setWorkspaceXML function.
            var result = await _webView.EvaluateJavascript(
                string.Format("var banana = setWorkspaceXML('{0}');",
                escapeJavaScriptString(xml)));
        }
    }
}
