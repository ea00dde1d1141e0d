/*
 * Runs a generated script through an Executor and shows an optional camera preview, a Start/Stop
 * button and a scrolling console of results. The script starts as soon as the page appears.
 * Executor events are subscribed in OnAppearing and removed in OnDisappearing, so they reach this
 * page only while it is shown. OnStart restarts a stopwatch; OnDone stops it, halts sound and
 * movement, switches the button back to Start and logs the elapsed time. Leaving the page stops
 * sound, movement, the camera and any running script.
 */
using ARC.Config.Sub.Reusable;
using ARC.Forms.UC;
using ARC.Forms.UIHelpers;
using ARC.Scripting;

using System;
using System.Diagnostics;

using Xamarin.Forms;

namespace ARC.Forms.Blockly
{
    //--------------------------------------------------------------------------------------------------
    //--------------------------------------------------------------------------------------------------
    public class FormRunCode : ContentPage
    {
        private UCCameraViewPort _cameraViewPort = null;
        private Executor _executor = null;
        private UIButton _btnStart = null;
        private Label _lblDebug = null;
        /// <summary>
        /// The script text given to the constructor. The same text runs on every start.
        /// </summary>
        private string _code;
        private ScrollView _sc;
        /// <summary>
        /// Times a run. It is restarted in _executor_OnStart and stopped in _executor_OnDone and
        /// OnDisappearing.
        /// </summary>
        private System.Diagnostics.Stopwatch _sw;

        //--------------------------------------------------------------------------------------------------
        public FormRunCode(string code)
        {
            _code = code;
            _sw = new Stopwatch();

            #region NavBar
            NavigationPage.SetHasNavigationBar(this, false); // hide navbar
            #endregion

            // The root is horizontal: a left column with Back, the camera and Start/Stop, and the
            // console on the right filling the remaining space.
            var ml = new StackLayout
            {
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0),
            };

            #region Title
            var magLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0),
            };

            var btnBack = new UIButton("Back")
            {
                Text = "Back",
                BackgroundColor = Constants.COLOR_BLUE,
                TextColor = Color.White,
            };

            btnBack.Clicked += BtnBack_Clicked;
            magLayout.Children.Add(btnBack);
            #endregion

            #region Middle
            // The camera preview is added only when a CameraDevice configuration exists, and it
            // uses the first one found. Otherwise _cameraViewPort stays null, and each camera call
            // below checks for null first.
            if (FormMainMenu.DoesConfigurationFormTypeExist(new string[] { "CameraDevice" }))
            {
                _cameraViewPort = new UCCameraViewPort("CameraView", FormMainMenu.GetConfigurationFormByType("CameraDevice")[0], true);
                _cameraViewPort.SizeChanged += _cameraViewPort_SizeChanged;
                // The preview is a quarter of the screen width with height at 0.7 of that width.
                // For example, a screen 1000 wide gives 250 by 175.
                _cameraViewPort.WidthRequest = FormMainMenu._SCREEN_SIZE.Width * 0.25;
                _cameraViewPort.MinimumWidthRequest = FormMainMenu._SCREEN_SIZE.Width * 0.25;
                _cameraViewPort.HeightRequest = _cameraViewPort.WidthRequest * 0.7;
                _cameraViewPort.MinimumHeightRequest = _cameraViewPort.WidthRequest * 0.7;
                magLayout.Children.Add(_cameraViewPort);
            }

            // The button starts as a red Stop because OnAppearing launches the script at once.
            // BtnStart_Clicked and _executor_OnDone switch it between the two states.
            _btnStart = new UIButton("Stop")
            {
                BackgroundColor = Color.Red,
                TextColor = Color.White,
            };

            _btnStart.Clicked += BtnStart_Clicked;

            magLayout.Children.Add(_btnStart);

            ml.Children.Add(magLayout);
            #endregion

            #region Label
            _lblDebug = new Label
            {
                BackgroundColor = Color.Black,
                TextColor = Color.Green,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            _sc = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = ScrollOrientation.Vertical,
                Content = _lblDebug,
            };

            ml.Children.Add(_sc);
            #endregion

            // Created once per page instance, so every appearance of the page reuses the same
            // executor.
            _executor = new Executor("Blockly");
            Content = ml;
        }

        //--------------------------------------------------------------------------------------------------
        protected override async void OnAppearing()
        {
            try
            {
                if (_code.Trim() == string.Empty)
                    await Navigation.PopAsync();

                if (_cameraViewPort != null)
                    _cameraViewPort.StartCamera();

                // Subscribing here and unsubscribing in OnDisappearing keeps each handler attached
                // once per appearance.
                _executor.OnStart += _executor_OnStart;
                _executor.OnDone += _executor_OnDone;
                _executor.OnResult += _executor_OnResult;
                _executor.OnError += _executor_OnError;

                // The code is wrapped in a new ScriptDefinition with two empty strings. Results
                // come back later through the events subscribed above.
                _executor.StartScriptASync(new ScriptDefinition(string.Empty, string.Empty, _code));
            }
            catch (System.Exception ex)
            {
                // The error alert is queued on the main thread, and base.OnAppearing still runs
                // afterwards.
                Device.BeginInvokeOnMainThread(async () => { await DisplayAlert("Error on Appearing", ex.Message, "Ok"); });
            }

            base.OnAppearing();
        }

        //--------------------------------------------------------------------------------------------------
        protected override void OnDisappearing()
        {
            try
            {
                // Sound and motion are stopped first, so leaving mid-run halts them before the
                // script itself is stopped below.
                TALBERELManager.EZBs[0].SoundV4.Stop();
                TALBERELManager.MovementManager.GoStop();
                _sw.Stop();

                if (_cameraViewPort != null)
                    _cameraViewPort.StopCamera();

                _executor.OnStart -= _executor_OnStart;
                _executor.OnDone -= _executor_OnDone;
                _executor.OnResult -= _executor_OnResult;
                _executor.OnError -= _executor_OnError;

                // Only a running script is stopped. The handlers are already removed at this
                // point, so _executor_OnDone's cleanup and logging are not invoked on this page by
                // this stop.
                if (_executor.IsScriptRunning)
                    _executor.StopScript();
            }
            catch (System.Exception ex)
            {
                Device.BeginInvokeOnMainThread(async () => { await DisplayAlert("Error on Disappearing", ex.Message, "Ok"); });
            }

            base.OnDisappearing();
        }

        //--------------------------------------------------------------------------------------------------
        private void _cameraViewPort_SizeChanged(object sender, EventArgs e)
        {
            try
            {
                // Keeps the minimum height at 0.7 of the minimum width after each resize, the same
                // ratio set in the constructor.
                _cameraViewPort.MinimumHeightRequest = _cameraViewPort.MinimumWidthRequest * 0.7;
            }
            catch (System.Exception ex)
            {
                Device.BeginInvokeOnMainThread(async () => { await DisplayAlert("Camera Size Change Error", ex.Message, "Ok"); });
            }
        }

        //--------------------------------------------------------------------------------------------------
        private void log(object v, params object[] vals)
        {
            // The update is queued on the main thread, so executor callbacks can call log. Each
            // call appends one formatted line and scrolls the console to the end.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // v is the format string and vals its arguments. For example, log("> {0}", "42")
                // appends "> 42", and log(string.Empty) appends an empty line.
                _lblDebug.Text += string.Format(v.ToString(), vals);
                _lblDebug.Text += System.Environment.NewLine;
                await _sc.ScrollToAsync(_lblDebug, ScrollToPosition.End, true);
            });
        }

        //--------------------------------------------------------------------------------------------------
        private void _executor_OnError(string compilerName, string errorMessage)
        {
            Device.BeginInvokeOnMainThread(async () => { await DisplayAlert("Script error", errorMessage, "Ok"); });
        }

        //--------------------------------------------------------------------------------------------------
        private void _executor_OnStart(string compilerName)
        {
            _sw.Restart();
        }

        //--------------------------------------------------------------------------------------------------
        private void _executor_OnResult(string compilerName, string resultTxt)
        {
            // The result text is passed as an argument rather than as the format string, so braces
            // in it print as they are.
            log("> {0}", resultTxt);
        }

        //--------------------------------------------------------------------------------------------------
        private void _executor_OnDone(string compilerName, TimeSpan timeTook)
        {
            // Uses the same stop sequence as OnDisappearing, so a finished script leaves sound and
            // movement off.
            TALBERELManager.EZBs[0].SoundV4.Stop();
            TALBERELManager.MovementManager.GoStop();
            _sw.Stop();

            Device.BeginInvokeOnMainThread(() =>
            {
                _btnStart.Text = "Start";
                _btnStart.BackgroundColor = Color.Green;
            });

            log(string.Empty);
            log("Done!");
            // Elapsed is read when this call is made, not when the queued label update runs.
            log("Took {0}", _sw.Elapsed);
        }

        //--------------------------------------------------------------------------------------------------
        private void BtnStart_Clicked(object sender, EventArgs e)
        {
            // A running script is stopped, and the button is left for _executor_OnDone to change.
            // Otherwise the button shows Stop again, the console is cleared and the same code runs
            // again.
            if (_executor.IsScriptRunning)
            {
                _executor.StopScript();
            }
            else
            {
                _btnStart.Text = "Stop";
                _btnStart.BackgroundColor = Color.Red;
                _lblDebug.Text = string.Empty;

                _executor.StartScriptASync(new ScriptDefinition(string.Empty, string.Empty, _code));
            }
        }

        //--------------------------------------------------------------------------------------------------
        private async void BtnBack_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
