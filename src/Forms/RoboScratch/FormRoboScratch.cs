/*
 * Lets the user build a robot program, called a sketch, by adding blocks from a toolbox column to
 * an absolute-layout canvas, arranging them by dragging, and running them in order as script
 * commands. The constructor builds the toolbox from whichever configuration form types exist. A
 * toolbox click creates a UCBase block, places it below the last block or in a new column, and
 * records it in the static _STATE_HISTORY, which outlives the page. OnAppearing creates the task
 * scheduler and script executor and re-adds the history blocks; OnDisappearing disposes both and
 * takes the blocks off the canvas. Start queues one script line per block in column-then-top
 * order, the scheduler runs them one at a time through the executor, and redrawConnectors draws
 * the links between blocks and highlights the step at _currentRunningScriptIndex. _ts is assigned
 * only in OnAppearing, and every button handler reads _ts.IsRunning.
 */
namespace ARC.Forms.RoboScratch
{
    using ARC.Config;
    using ARC.Forms.RoboScratch.UC;
    using ARC.Forms.RoboScratch.Utility;
    using ARC.Forms.UC;
    using ARC.Forms.UIHelpers;
    using ARC.Scripting;
    using TALBEREL;
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Reflection;
    using Xamarin.Forms;

    /// <summary>
    /// Fills the inherited mainLayout with a black toolbox column on the left and the sketch canvas
    /// on the right, then makes it the page Content.
    /// </summary>
    public class FormRoboScratch : FormMaster
    {
        #region Enums

        /// <summary>
        /// Kinds of block a toolbox button can create. b_Clicked maps the button's value to a block
        /// class: Forward and Reverse both build UCMove with a direction, and Left and Right both
        /// build UCTurn.
        /// </summary>
        public enum ControlTypeEnum
        {
            Action,
            ActionWaitUntilComplete,
            CameraTakePicture,
            CameraWaitForColor,
            CameraWaitForGlyph,
            CameraWaitForFace,
            Forward,
            Reverse,
            Left,
            Right,
            Stop,
            PlaySound,
            PlaySoundWait,
            Say,
            Microphone,
            MicrophoneWait,
            SayWait,
            RGBAnimator,
            RoboScratchModule,
            Servos,
            Sleep,
            SoundStop,
            WaitForDigitalPort
        };

        #endregion Enums

        #region Members

        /// <summary>
        /// The sketch canvas. Besides the UCBase blocks it holds the connector drawable, the help
        /// label, the trash image and the title image, so getControlsInOrder filters by type.
        /// </summary>
        private AbsoluteLayout _layoutInterface;
        private UCDrawable _drawable;
        /// <summary>
        /// Runs the queued script lines in order. It is created fresh in each OnAppearing and
        /// disposed in each OnDisappearing.
        /// </summary>
        private EZTaskScheduler _ts;
        /// <summary>
        /// Runs each queued line as a script and reports script errors. It follows the same create
        /// and dispose cycle as _ts.
        /// </summary>
        private ARC.Scripting.Executor _executor;
        /// <summary>
        /// Every block in the current sketch, in the order added rather than the run order. Because
        /// it is static it survives when this page is popped or covered, and OnAppearing rebuilds
        /// the canvas from it.
        /// </summary>
        public static List<UCBase> _STATE_HISTORY = new List<UCBase>();
        public static string _FILENAME = string.Empty;
        /// <summary>
        /// Position, within getControlsInOrder, of the block drawn with the running highlight. The
        /// value -1 means no highlight, because no loop index in redrawConnectors equals -1.
        /// </summary>
        private int _currentRunningScriptIndex = -1;
        private UCCameraViewPort _cameraViewPort;
        private UIButton _bStartStop;
        private Label _lblHelpDetails;
        private Image _imgTrash;
        private Image _imgTitle;
        /// <summary>
        /// Which of the four help images is shown, from 1 to 4. It stays at -1 until the first
        /// pick.
        /// </summary>
        private int _lastHelpImage = -1;
        /// <summary>
        /// True only between OnAppearing and OnDisappearing. Layout handling and redrawConnectors
        /// return early while it is false, so nothing is drawn while the page is hidden.
        /// </summary>
        private bool _isVisible = false;
        /// <summary>
        /// Set once by hideHelpImage and never cleared, so the help image fades out only the first
        /// time.
        /// </summary>
        private bool _helpIsHiding = false;

        #endregion Members

        #region Constructor

        /// <summary>
        /// Builds the full UI once per page instance. The scheduler and executor are not created
        /// here. An exception stops the rest of the construction and shows an alert, but the page
        /// Content is still assigned after the catch.
        /// </summary>
        public FormRoboScratch()
        {
            try
            {
                mainLayout.Padding = new Thickness(0);
                mainLayout.Orientation = StackOrientation.Horizontal;
                mainLayout.BackgroundColor = Color.FromRgb(32, 32, 32);

                StackLayout slTopContainer = new StackLayout();
                slTopContainer.BackgroundColor = Color.Black;
                slTopContainer.Orientation = StackOrientation.Vertical;
                slTopContainer.HorizontalOptions = LayoutOptions.Start;

                Button bBack = new Button();
                bBack.Text = "Back";
                bBack.BackgroundColor = Constants.COLOR_BLUE;
                bBack.TextColor = Color.White;
                bBack.Clicked += btnBack_Clicked;
                slTopContainer.Children.Add(bBack);

                // The camera preview appears only when a CameraDevice form exists, and it uses the
                // first one. It is 25% of the screen width with a 0.7 aspect, so a 1000-wide
                // screen gives a 250 by 175 view.
                if (FormMainMenu.DoesConfigurationFormTypeExist("CameraDevice"))
                {
                    _cameraViewPort = new UCCameraViewPort("CameraView", FormMainMenu.GetConfigurationFormByType("CameraDevice")[0], true);
                    _cameraViewPort.SizeChanged += _cameraViewPort_SizeChanged;
                    _cameraViewPort.WidthRequest = FormMainMenu._SCREEN_SIZE.Width * 0.25;
                    _cameraViewPort.MinimumWidthRequest = FormMainMenu._SCREEN_SIZE.Width * 0.25;
                    _cameraViewPort.HeightRequest = _cameraViewPort.WidthRequest * 0.7;
                    _cameraViewPort.MinimumHeightRequest = _cameraViewPort.WidthRequest * 0.7;

                    slTopContainer.Children.Add(_cameraViewPort);
                }

                // The green Start look set here is restored by _ts_OnQueueCompleted after a run.
                _bStartStop = new UIButton("Start");
                _bStartStop.BackgroundColor = Color.FromRgb(175, 255, 194);
                _bStartStop.TextColor = Color.Green;
                _bStartStop.Clicked += bStartStop_Clicked;
                slTopContainer.Children.Add(_bStartStop);

                StackLayout slButtons = new StackLayout();
                slButtons.Orientation = StackOrientation.Vertical;
                slButtons.HorizontalOptions = LayoutOptions.Fill;

                Button bClear = new UIButton("Clear");
                bClear.BackgroundColor = Constants.COLOR_BLUE;
                bClear.TextColor = Color.White;
                bClear.Clicked += bClear_Clicked;
                slButtons.Children.Add(bClear);

                Button bLoad = new UIButton("Load");
                bLoad.BackgroundColor = Constants.COLOR_BLUE;
                bLoad.TextColor = Color.White;
                bLoad.Clicked += BLoad_Clicked;
                slButtons.Children.Add(bLoad);

                Button bSave = new UIButton("Save");
                bSave.BackgroundColor = Constants.COLOR_BLUE;
                bSave.TextColor = Color.White;
                bSave.Clicked += BSave_Clicked;
                slButtons.Children.Add(bSave);

                List<UCElementButton> buttonList = new List<UCElementButton>();
                // Action, Action (Wait) and Servos are offered only when the configuration check
                // for these auto-position form types passes.
                if (FormMainMenu.DoesConfigurationFormTypeExist("AutoPosition", "AutoPositionNoMovement"))
                {
                    buttonList.Add(new UCElementButton("Action", UCAction._BG_COLOR, ControlTypeEnum.Action));
                    buttonList.Add(new UCElementButton("Action (Wait)", UCActionWaitUntilComplete._BG_COLOR, ControlTypeEnum.ActionWaitUntilComplete));
                    buttonList.Add(new UCElementButton("Servos", UCServos._BG_COLOR, ControlTypeEnum.Servos));
                }

                if (FormMainMenu.DoesConfigurationFormTypeExist("CameraDevice"))
                {
                    buttonList.Add(new UCElementButton("Take Photo", UCCameraTakePicture._BG_COLOR, ControlTypeEnum.CameraTakePicture));
                    buttonList.Add(new UCElementButton("Wait For Color", UCCameraWaitForColor._BG_COLOR, ControlTypeEnum.CameraWaitForColor));
                    buttonList.Add(new UCElementButton("Wait For Glyph", UCCameraWaitForGlyph._BG_COLOR, ControlTypeEnum.CameraWaitForGlyph));
                    buttonList.Add(new UCElementButton("Wait For Face", UCCameraWaitForFace._BG_COLOR, ControlTypeEnum.CameraWaitForFace));
                }

                if (FormMainMenu.DoesConfigurationFormTypeExist("Mic"))
                {
                    buttonList.Add(new UCElementButton("Mic", UCMicrophone._BG_COLOR, ControlTypeEnum.Microphone));
                    buttonList.Add(new UCElementButton("Mic (Wait)", UCMicrophoneWait._BG_COLOR, ControlTypeEnum.MicrophoneWait));
                }

                // Movement, Stop and Sleep buttons are always offered, whatever the configuration.
                buttonList.Add(new UCElementButton("Forward", UCMove._BG_COLOR, ControlTypeEnum.Forward));
                buttonList.Add(new UCElementButton("Right", UCMove._BG_COLOR, ControlTypeEnum.Right));
                buttonList.Add(new UCElementButton("Reverse", UCMove._BG_COLOR, ControlTypeEnum.Reverse));
                buttonList.Add(new UCElementButton("Left", UCMove._BG_COLOR, ControlTypeEnum.Left));
                buttonList.Add(new UCElementButton("Stop", UCStop._BG_COLOR, ControlTypeEnum.Stop));

                if (FormMainMenu.DoesConfigurationFormTypeExist("Soundboardv4"))
                {
                    buttonList.Add(new UCElementButton("Sound", UCPlaySound._BG_COLOR, ControlTypeEnum.PlaySound));
                    buttonList.Add(new UCElementButton("Sound (Wait)", UCPlaySoundWait._BG_COLOR, ControlTypeEnum.PlaySoundWait));
                    buttonList.Add(new UCElementButton("Stop Sound", UCSoundStop._BG_COLOR, ControlTypeEnum.SoundStop));
                }

                if (FormMainMenu.DoesConfigurationFormTypeExist("RGBAnimator"))
                {
                    buttonList.Add(new UCElementButton("RGB Animate", UCRGBAnimate._BG_COLOR, ControlTypeEnum.RGBAnimator));
                }

                buttonList.Add(new UCElementButton("Sleep", UCSleep._BG_COLOR, ControlTypeEnum.Sleep));

                // Adds one toolbox button for each Script configuration form marked as a
                // RoboScratch module, using the form's title as the label.
                foreach (ConfigurationFormV2 cScript in FormMainMenu.GetConfigurationFormByType("Script"))
                {
                    if (cScript.Script.RoboScratchModule)
                    {
                        buttonList.Add(new UCElementButton(cScript.Title, UCRoboScratchModule._BG_COLOR, ControlTypeEnum.RoboScratchModule));
                    }
                }

                // The buttons are sorted by their text, so the conditional groups interleave
                // alphabetically instead of staying in the order they were added.
                foreach (UCElementButton b in buttonList.OrderBy(m => m.Text))
                {
                    b.Clicked += b_Clicked;
                    slButtons.Children.Add(b);
                }

                ScrollView sv = new ScrollView();
                sv.Orientation = ScrollOrientation.Vertical;
                sv.Padding = new Thickness(0);
                // Scrolling the toolbox dismisses the title help image, the same as adding a block
                // does.
                sv.Scrolled += sv_Scrolled;
                sv.Content = slButtons;
                slTopContainer.Children.Add(sv);

                mainLayout.Children.Add(slTopContainer);

                _layoutInterface = new AbsoluteLayout();
                _layoutInterface.HorizontalOptions = LayoutOptions.FillAndExpand;
                _layoutInterface.VerticalOptions = LayoutOptions.FillAndExpand;
                _layoutInterface.Padding = new Thickness(0);
                _layoutInterface.SizeChanged += _layoutInterface_SizeChanged;
                _layoutInterface.LayoutChanged += _layoutInterface_LayoutChanged;
                mainLayout.Children.Add(_layoutInterface);

                _drawable = new UCDrawable("Draw Area");
                _drawable.HorizontalOptions = LayoutOptions.FillAndExpand;
                _drawable.VerticalOptions = LayoutOptions.FillAndExpand;
                // The drawable is added first so that it sits beneath the blocks added later, and
                // the connector lines draw behind them.
                _layoutInterface.Children.Add(_drawable, new Point(0, 0));

                _lblHelpDetails = new Label();
                _lblHelpDetails.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                _lblHelpDetails.HorizontalOptions = LayoutOptions.FillAndExpand;
                _lblHelpDetails.BackgroundColor = Color.Transparent;
                _lblHelpDetails.TextColor = Color.Yellow;
                // Stays invisible until a block is added or a drag starts.
                _lblHelpDetails.Opacity = 0;
                _layoutInterface.Children.Add(_lblHelpDetails, new Point(0, 0));

                _imgTrash = new Image();
                _imgTrash.Source = ImageSource.FromResource("ARC.Trash.png");
                _imgTrash.Opacity = 0;
                // The canvas has not been laid out yet, so this position is not final. The trash
                // image is moved to the bottom-right corner again in
                // _layoutInterface_LayoutChanged and ucElement_OnDragStart.
                _layoutInterface.Children.Add(_imgTrash, new Point(_layoutInterface.Width - _imgTrash.Width, _layoutInterface.Height - _imgTrash.Height));

                _imgTitle = new Image();
                _imgTitle.Aspect = Aspect.AspectFit;
                // Picks the first help image before the view is added. Each tap on the image then
                // advances to the next one.
                displayRandomHelpImage();
                _imgTitle.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(() =>
                    {
                        displayRandomHelpImage();
                    })
                });
                // Added last so it covers the whole canvas on top of everything else.
                // _layoutInterface_LayoutChanged stretches it once the canvas has a size.
                _layoutInterface.Children.Add(_imgTitle, new Rectangle(0, 0, _layoutInterface.Width, _layoutInterface.Height), AbsoluteLayoutFlags.None);
            }
            catch (Exception ex)
            {
                // The alert is posted to the main thread because DisplayAlert is async and the
                // constructor cannot await it.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("RoboScratch Init Error", ex.Message, "Ok");
                });
            }

            this.Content = this.mainLayout;
        }

        private async void sv_Scrolled(object sender, ScrolledEventArgs e)
        {
            await hideHelpImage();
        }

        /// <summary>
        /// The first call picks a random image, and later calls step through them in a cycle.
        /// Random.Next(1, 5) excludes 5, so the start is 1 to 4; starting at 3 the sequence is 3,
        /// 4, 1, 2, 3. It returns at once after hideHelpImage has removed and nulled the image.
        /// </summary>
        private void displayRandomHelpImage()
        {
            try
            {
                if (_imgTitle == null)
                    return;

                if (_lastHelpImage == -1)
                    _lastHelpImage = new Random().Next(1, 5);
                else
                {
                    // Wraps from 4 back to 1, keeping the value inside the four image cases below.
                    _lastHelpImage++;
                    if (_lastHelpImage > 4)
                        _lastHelpImage = 1;
                }

                if (_lastHelpImage == 1)
                    _imgTitle.Source = ImageSource.FromResource("ARC.RoboScratch1.png");
                else if (_lastHelpImage == 2)
                    _imgTitle.Source = ImageSource.FromResource("ARC.RoboScratch2.png");
                else if (_lastHelpImage == 3)
                    _imgTitle.Source = ImageSource.FromResource("ARC.RoboScratch3.png");
                else
                    _imgTitle.Source = ImageSource.FromResource("ARC.RoboScratch4.png");
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Help Image Error", ex.Message, "Ok");
                });
            }
        }

        /// <summary>
        /// Refuses while a run is in progress. After confirmation it removes every history block
        /// from the canvas, empties the history and forgets the file name. redrawConnectors then
        /// finds no blocks and pushes an empty line set to the drawable.
        /// </summary>
        private async void bClear_Clicked(object sender, EventArgs e)
        {
            if (_ts.IsRunning)
            {
                await DisplayAlert("Sketch Is Running", "Unable to clear the sketch while it is running", "Ok");
                return;
            }

            var yes = await DisplayAlert("Clear Sketch?", "Are you sure?", "Yes", "No");
            if (yes)
            {
                // remove all elements
                foreach (UCBase element in _STATE_HISTORY)
                {
                    _layoutInterface.Children.Remove(element);
                }

                _STATE_HISTORY.Clear();
                _FILENAME = string.Empty;

                redrawConnectors();
            }
        }

        /// <summary>
        /// Keeps the camera view's minimum height at 0.7 of its minimum width whenever its size
        /// changes.
        /// </summary>
        private void _cameraViewPort_SizeChanged(object sender, EventArgs e)
        {
            try
            {
                _cameraViewPort.MinimumHeightRequest = _cameraViewPort.MinimumWidthRequest * 0.7;
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Camera Size Change Error", ex.Message, "Ok");
                });
            }
        }

        /// <summary>
        /// Leaving the page triggers OnDisappearing, which disposes the scheduler and executor, so
        /// navigation is blocked while a run is in progress.
        /// </summary>
        private async void btnBack_Clicked(object sender, EventArgs e)
        {
            if (_ts.IsRunning)
            {
                await DisplayAlert("Sketch Is Running", "Unable to exit while sketch is running", "Ok");
                return;
            }
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Pushing FormLoad makes this page disappear and later reappear. The sketch is then
        /// rebuilt from _STATE_HISTORY in OnAppearing.
        /// </summary>
        private async void BLoad_Clicked(object sender, EventArgs e)
        {
            if (_ts.IsRunning)
            {
                await DisplayAlert("Sketch Is Running", "Unable to exit while sketch is running", "Ok");
                return;
            }

            await Navigation.PushAsync(new FormLoad(), false);
        }

        private async void BSave_Clicked(object sender, EventArgs e)
        {
            if (_ts.IsRunning)
            {
                await DisplayAlert("Sketch Is Running", "Unable to exit while sketch is running", "Ok");
                return;
            }

            await Navigation.PushAsync(new FormSave(), false);
        }

        #endregion Constructor

        #region Events

        /// <summary>
        /// Creates a new scheduler and executor on every appearance and wires their events. If the
        /// history holds blocks, it drops the title image and re-adds each block at its saved
        /// _Bounds, attaching the drag and size handlers that OnDisappearing detached, so each
        /// handler is subscribed once. With an empty history it shows the title image again.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                // Set before the blocks are re-added so that the redrawConnectors call below is
                // not skipped.
                _isVisible = true;

                _cameraViewPort?.StartCamera();

                _ts = new EZTaskScheduler("RoboScratch Scheduler", false);
                _ts.OnEventError += _ts_OnEventError;
                _ts.OnEventToRun += _ts_OnEventToRun;
                _ts.OnQueueCompleted += _ts_OnQueueCompleted;

                _executor = new ARC.Scripting.Executor();
                _executor.OnError += _executor_OnError;

                if (_STATE_HISTORY.Count > 0)
                {
                    if (_imgTitle != null)
                    {
                        _layoutInterface.Children.Remove(_imgTitle);
                        _imgTitle = null;
                    }

                    // add elements from history
                    foreach (UCBase element in _STATE_HISTORY)
                    {
                        // _Bounds holds the block's last known rectangle. The None flag makes the
                        // layout treat it as absolute units rather than proportions.
                        _layoutInterface.Children.Add(element, element._Bounds, AbsoluteLayoutFlags.None);
                        element.OnDragEnd += ucElement_OnDragEnd;
                        element.OnDragging += ucElement_OnDragging;
                        element.OnDragStart += ucElement_OnDragStart;
                        element.SizeChanged += ucElement_SizeChanged;
                    }
                    redrawConnectors();
                }
                else
                {
                    if (_imgTitle != null)
                    {
                        _imgTitle.IsVisible = true;
                        _imgTitle.Opacity = 1;
                    }
                }
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Error on Appearing", ex.Message, "Ok");
                });
            }
        }

        /// <summary>
        /// Reverses OnAppearing. It stops the camera, unhooks and disposes the scheduler and
        /// executor, and takes the blocks off the canvas while leaving them in the history.
        /// _isVisible is cleared first so that layout events fired by the removals do no drawing.
        /// </summary>
        protected override void OnDisappearing()
        {
            try
            {
                _isVisible = false;

                _cameraViewPort?.StopCamera();

                _ts.OnEventError -= _ts_OnEventError;
                _ts.OnEventToRun -= _ts_OnEventToRun;
                _ts.OnQueueCompleted -= _ts_OnQueueCompleted;
                _ts.Dispose();

                _executor.OnError -= _executor_OnError;
                _executor.Dispose();

                // remove elements from the layout, they stay in history
                foreach (UCBase element in _STATE_HISTORY)
                {
                    _layoutInterface.Children.Remove(element);
                    element.OnDragEnd -= ucElement_OnDragEnd;
                    element.OnDragging -= ucElement_OnDragging;
                    element.OnDragStart -= ucElement_OnDragStart;
                    element.SizeChanged -= ucElement_SizeChanged;
                }
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Error on Disappearing", ex.Message, "Ok");
                });
            };

            base.OnDisappearing();
        }

        /// <summary>
        /// Marshals the alert to the main thread before showing the script error text.
        /// </summary>
        private void _executor_OnError(string compilerName, string errorMessage)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await DisplayAlert("Script error", errorMessage, "Ok");
            });
        }

        /// <summary>
        /// Runs when the scheduler's queue is done. The highlight reset, redraw and Start button
        /// restore are posted to the main thread. The sound stop on the first board, the movement
        /// stop and the camera commands run directly in this handler. For every CameraDevice form,
        /// two blocking control commands turn tracking off and turn tracking scripts back on.
        /// </summary>
        private void _ts_OnQueueCompleted(EZTaskScheduler sender)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _currentRunningScriptIndex = -1;

                redrawConnectors();
            });

            Device.BeginInvokeOnMainThread(() =>
            {
                _bStartStop.BackgroundColor = Color.FromRgb(175, 255, 194);
                _bStartStop.TextColor = Color.Green;
                _bStartStop.Text = "Start";
            });

            TALBERELManager.EZBs[0].SoundV4.Stop();

            TALBERELManager.MovementManager.GoStop();

            foreach (ConfigurationFormV2 c in FormMainMenu.GetConfigurationFormByType("CameraDevice"))
            {
                _executor.StartScriptBlocking(new ARC.Config.Sub.Reusable.ScriptDefinition("", "", string.Format("controlCommand(\"{0}\", \"CameraDisableTracking\");", c.Title)));
                _executor.StartScriptBlocking(new ARC.Config.Sub.Reusable.ScriptDefinition("", "", string.Format("controlCommand(\"{0}\", \"CameraUseTrackingScripts\", true);", c.Title)));
            }
        }

        /// <summary>
        /// Runs one sketch step; o is one of the strings queued in bStartStop_Clicked. A step whose
        /// cancellation was requested is skipped entirely, so neither the redraw nor the index
        /// increment is posted for it.
        /// </summary>
        private void _ts_OnEventToRun(EZTaskScheduler sender, int taskId, object o)
        {
            if (_ts.IsCancelRequested(taskId))
                return;
            else
            {
                Device.BeginInvokeOnMainThread(redrawConnectors);

                // The increment below is posted only after StartScriptBlocking returns, so the
                // highlight stays on this step while its script runs. The two empty strings fill
                // the other ScriptDefinition arguments.
                _executor.StartScriptBlocking(new ARC.Config.Sub.Reusable.ScriptDefinition("", "", o.ToString()));

                // The index is incremented after the blocking script returns, on the main thread
                // in turn with the redraws, so the redraw queued before the script highlights the
                // step about to run. This relies on the index having been reset to 0 in
                // bStartStop_Clicked.
                Device.BeginInvokeOnMainThread(() => ++_currentRunningScriptIndex);
            }
        }

        private void _ts_OnEventError(EZTaskScheduler sender, int taskId, object o, Exception ex)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await DisplayAlert("Event Error", ex.Message, "Ok");
            });
        }

        /// <summary>
        /// Returns the first warning found, or an empty string when none apply. The checks run in
        /// this order: connection to the first board, an empty sketch, the three adjacent-pair
        /// checks, the last block, and finally whether the sketch ends without a sleep after a
        /// block that needs one.
        /// </summary>
        private string checkExecutionLogicAndReturnMessage()
        {
            if (!TALBERELManager.EZBs[0].IsConnected)
                return "I am not connected to an EZ-B!";

            UCBase[] orderedControls = getControlsInOrder();

            if (orderedControls.Length == 0)
                return "Add methods from the toolbox to the sketch. Help for each method is displayed when added or moved.";
            else
            {
                bool soundStarted = false;
                // The flag survives only to the very next block, because any other block resets
                // it. PlaySound then SoundStop returns this warning, while PlaySound, Sleep,
                // SoundStop does not.
                foreach (UCBase r in orderedControls)
                {
                    if (r.GetType().IsAssignableFrom(typeof(UCPlaySound)))
                        soundStarted = true;
                    else
                    {
                        if (soundStarted && r.GetType().IsAssignableFrom(typeof(UCSoundStop)))
                            return "A Sound Stop is in series with a Sound Play, which will not give the sound time to play. Suggestion: Add a Sleep between the two.";
                        soundStarted = false;
                    }
                }

                bool microphoneStarted = false;
                foreach (UCBase r in orderedControls)
                {
                    if (r.GetType().IsAssignableFrom(typeof(UCMicrophone)))
                        microphoneStarted = true;
                    else
                    {
                        if (microphoneStarted && r.GetType().IsAssignableFrom(typeof(UCMicrophoneWait)))
                            return "A Microphone Wait is in series after a Microphone. This will not give the recorded sound time to play. Suggestion: Add a Sleep between the two.";
                        microphoneStarted = false;
                    }
                }

                bool microphoneStarted2 = false;
                foreach (UCBase r in orderedControls)
                {
                    if (r.GetType().IsAssignableFrom(typeof(UCMicrophone)))
                        microphoneStarted2 = true;
                    else
                    {
                        if (microphoneStarted2 && r.GetType().IsAssignableFrom(typeof(UCSoundStop)))
                            return "A Sound Stop is in series after a Microphone. This will not give the recorded sound time to play. Suggestion: Add a Sleep between the two.";
                        microphoneStarted2 = false;
                    }
                }

                // The sketch must contain at least one block at this point, because an empty
                // sketch already returned a message above.
                if (orderedControls[orderedControls.Length - 1]._SleepControlType == UCBase.SleepControlTypeEnum.RequiresASleep)
                    return "Sketch ends with a method that does not have time to run. Suggestion: add a Sleep to give it time to finish.";

                if (orderedControls[orderedControls.Length - 1].GetType().IsAssignableFrom(typeof(UCSoundStop)))
                    return "Sketch ends with a Sound Stop, which has no affect. Sounds are automatically stopped when the sketch completes. Suggestion: remove the Sound Stop.";

                // Only the final state of the flag matters. A RequiresASleep block sets it and a
                // later IsASleep block clears it, while other blocks leave it unchanged. For
                // example, requires then sleep ends false, but requires, sleep, requires, then a
                // block of another type ends true.
                bool needsSleep = false;
                foreach (UCBase r in orderedControls)
                {
                    if (r._SleepControlType == UCBase.SleepControlTypeEnum.RequiresASleep)
                        needsSleep = true;
                    else if (r._SleepControlType == UCBase.SleepControlTypeEnum.IsASleep)
                        needsSleep = false;
                }
                if (needsSleep)
                    return "Sketch has no methods that Wait or Sleep. This does not provide time for methods to complete. Suggestion: add a Wait or Sleep after methods.";
            }

            return string.Empty;
        }

        /// <summary>
        /// While a run is in progress, this empties the queue, cancels the current task and stops
        /// the script. This branch does not touch the button, whose look is restored only in
        /// _ts_OnQueueCompleted. When idle, it validates the sketch, queues one line per block and
        /// starts the scheduler.
        /// </summary>
        private async void bStartStop_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (_ts.IsRunning)
                {
                    _ts.ClearAllQeuedTasks();
                    _ts.CancelCurrentTask();
                    _executor.StopScript();
                }
                else
                {
                    string message = checkExecutionLogicAndReturnMessage();
                    if (message != string.Empty)
                    {
                        // DisplayAlert returns true for the accept button, "Run Anyway". Choosing
                        // "OK" returns false and abandons the start.
                        if (!await DisplayAlert("Uh Oh!", message, "Run Anyway", "OK"))
                            return;
                    }

                    string[] codeLines = getEZScriptCode();
                    if (codeLines.Length == 0)
                        return;

                    // Set before queuing so that the first redraw in _ts_OnEventToRun highlights
                    // the first block. The running highlight depends on this index matching
                    // getControlsInOrder.
                    _currentRunningScriptIndex = 0;
                    foreach (string c in codeLines)
                    {
                        _ts.AddToQueue(c);
                    }

                    _bStartStop.BackgroundColor = Color.Red;
                    _bStartStop.TextColor = Color.White;
                    _bStartStop.Text = "Stop";
                    _ts.Start();
                }
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Error Start/Stop", ex.Message, "Ok");
                });
            }
        }

        #endregion Events

        #region Element Events

        /// <summary>
        /// Re-applies each block's stored _Bounds so that blocks stay where they were placed or
        /// dragged after the canvas lays out again. It then redraws the connectors, pins the trash
        /// image to the bottom-right corner and stretches any title image over the whole canvas.
        /// </summary>
        private void _layoutInterface_LayoutChanged(object sender, EventArgs e)
        {
            try
            {
                if (!_isVisible)
                    return;

                Rectangle bounds;

                UCBase[] orderedControls = getControlsInOrder();
                foreach (UCBase l in orderedControls)
                {
                    // A zero width means no size has been recorded yet, so the block is left where
                    // the layout put it.
                    if (l._Bounds.Width > 0)
                    {
                        l.Layout(l._Bounds);
                    }
                }

                redrawConnectors();

                bounds = _imgTrash.Bounds;
                // With an 800 by 600 canvas and a 64 by 64 trash image, the image lands at (736,
                // 536).
                bounds.X = _layoutInterface.Width - _imgTrash.Width;
                bounds.Y = _layoutInterface.Height - _imgTrash.Height;
                _imgTrash.Layout(bounds);

                if (_imgTitle != null)
                {
                    Rectangle boundsTitle = _imgTitle.Bounds;
                    boundsTitle.X = 0;
                    boundsTitle.Y = 0;
                    boundsTitle.Width = _layoutInterface.Width;
                    boundsTitle.Height = _layoutInterface.Height;
                    _imgTitle.Layout(boundsTitle);
                }
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Error Layout Changed", ex.Message, "Ok");
                });
            }
        }

        /// <summary>
        /// Keeps the connector drawable the same size as the canvas and the help label as wide as
        /// it.
        /// </summary>
        private void _layoutInterface_SizeChanged(object sender, EventArgs e)
        {
            _lblHelpDetails.WidthRequest = _layoutInterface.Width;
            _drawable.WidthRequest = _layoutInterface.Width;
            _drawable.HeightRequest = _layoutInterface.Height;
        }

        /// <summary>
        /// Fades the title image out over 250 ms, then removes it and sets the field to null. The
        /// null is what makes displayRandomHelpImage, OnAppearing and
        /// _layoutInterface_LayoutChanged skip the image. The flag is set before the await, so
        /// repeated scroll events arriving during the fade return at once.
        /// </summary>
        private async Task hideHelpImage()
        {
            if (_helpIsHiding)
                return;
            _helpIsHiding = true;

            if (_imgTitle != null)
            {
                await _imgTitle.FadeTo(0, 250);
                _layoutInterface.Children.Remove(_imgTitle);
                _imgTitle = null;
            }
        }

        /// <summary>
        /// Creates the block for the clicked toolbox type and places it. If the block has no room
        /// it is removed again. The handler then shows the block's help text, attaches its handlers
        /// and dismisses the title image. An unknown type throws, and the catch reports it as an
        /// error.
        /// </summary>
        private async void b_Clicked(object sender, EventArgs e)
        {
            try
            {
                UCElementButton btn = (UCElementButton)sender;

                UCBase element;

                if (btn.ControlType == ControlTypeEnum.Action)
                    element = new UCAction();
                else if (btn.ControlType == ControlTypeEnum.ActionWaitUntilComplete)
                    element = new UCActionWaitUntilComplete();
                else if (btn.ControlType == ControlTypeEnum.CameraTakePicture)
                    element = new UCCameraTakePicture();
                else if (btn.ControlType == ControlTypeEnum.Forward)
                    element = new UCMove(UCMove.DirectionEnum.Forward);
                else if (btn.ControlType == ControlTypeEnum.Right)
                    element = new UCTurn(UCTurn.DirectionEnum.Right);
                else if (btn.ControlType == ControlTypeEnum.Reverse)
                    element = new UCMove(UCMove.DirectionEnum.Reverse);
                else if (btn.ControlType == ControlTypeEnum.Left)
                    element = new UCTurn(UCTurn.DirectionEnum.Left);
                else if (btn.ControlType == ControlTypeEnum.Stop)
                    element = new UCStop();
                else if (btn.ControlType == ControlTypeEnum.PlaySound)
                    element = new UCPlaySound();
                else if (btn.ControlType == ControlTypeEnum.PlaySoundWait)
                    element = new UCPlaySoundWait();
                else if (btn.ControlType == ControlTypeEnum.Sleep)
                    element = new UCSleep();
                else if (btn.ControlType == ControlTypeEnum.SoundStop)
                    element = new UCSoundStop();
                else if (btn.ControlType == ControlTypeEnum.Servos)
                    element = new UCServos();
                else if (btn.ControlType == ControlTypeEnum.RGBAnimator)
                    element = new UCRGBAnimate();
                else if (btn.ControlType == ControlTypeEnum.Microphone)
                    element = new UCMicrophone();
                else if (btn.ControlType == ControlTypeEnum.MicrophoneWait)
                    element = new UCMicrophoneWait();
                else if (btn.ControlType == ControlTypeEnum.CameraWaitForColor)
                    element = new UCCameraWaitForColor();
                else if (btn.ControlType == ControlTypeEnum.CameraWaitForGlyph)
                    element = new UCCameraWaitForGlyph();
                else if (btn.ControlType == ControlTypeEnum.CameraWaitForFace)
                    element = new UCCameraWaitForFace();
                else if (btn.ControlType == ControlTypeEnum.RoboScratchModule)
                    element = new UCRoboScratchModule(btn.Name);
                else
                    throw new Exception("Unknown element type to add: " + btn.ControlType);

                // A new block goes directly below the last block in run order with a 9-unit gap.
                // The first block goes at (4, 20). A last block with Left 4 and Bottom 100 puts
                // the new one at (4, 109).
                double x;
                double y;
                UCBase[] orderedControls = getControlsInOrder();
                if (orderedControls.Length != 0)
                {
                    x = orderedControls[orderedControls.Length - 1]._Bounds.Left;
                    y = orderedControls[orderedControls.Length - 1]._Bounds.Bottom + 9;
                }
                else
                {
                    y = 20;
                    x = 4;
                }
                _layoutInterface.Children.Add(element, new Point(x, y));

                _STATE_HISTORY.Add(element);

                // Forces a layout pass so that element.Bounds holds the block's measured size
                // before the overflow checks.
                _layoutInterface.ForceLayout();

                // A block that would extend below the canvas starts a new column. It moves to Top
                // 20, shifted right by _COLUMN_WIDTH plus 20; from Left 4 that gives 24 plus
                // _COLUMN_WIDTH.
                if (element.Bounds.Bottom > _layoutInterface.Height)
                {
                    Rectangle bounds = element.Bounds;
                    bounds.Top = 20;
                    bounds.Left = bounds.Left + UCBase._COLUMN_WIDTH + 20;
                    element._Bounds = bounds;

                    _layoutInterface.ForceLayout();
                }
                else
                {
                    element._Bounds = element.Bounds;
                }

                // If even the new column lies past the canvas's right edge, the block is taken out
                // of both the canvas and the history after the alert is dismissed.
                if (element._Bounds.Right > _layoutInterface.Width)
                {
                    await DisplayAlert("Unable to add element", "There is no sketch space available to add a new element.", "OK");
                    _layoutInterface.Children.Remove(element);
                    _STATE_HISTORY.Remove(element);
                }

                redrawConnectors();

                // Waits for both fades to finish, the longer taking 3000 ms, before the handlers
                // below are attached.
                _lblHelpDetails.Text = element.HelpTxt;
                await Task.WhenAll(
                _lblHelpDetails.FadeTo(1, 250),
                _lblHelpDetails.FadeTo(0, 3000));

                element.SizeChanged += ucElement_SizeChanged;
                element.OnDragEnd += ucElement_OnDragEnd;
                element.OnDragging += ucElement_OnDragging;
                element.OnDragStart += ucElement_OnDragStart;

                await hideHelpImage();
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Error Adding Element", ex.Message, "Ok");
                });
            };
        }

        #endregion Element Events

        #region Methods

        /// <summary>
        /// Produces one script line per block in the same order as getControlsInOrder. That shared
        /// order is what lets _currentRunningScriptIndex point at the block whose line is running.
        /// </summary>
        private string[] getEZScriptCode()
        {
            List<string> lines = new List<string>();
            foreach (UCBase element in getControlsInOrder())
            {
                lines.Add(element.GetScriptCommand());
            }

            return lines.ToArray();
        }

        /// <summary>
        /// Defines the run order: blocks sort by Column, then by Top within a column. Blocks in
        /// column 0 at Top 109 and 20 and in column 1 at Top 20 run as column 0 Top 20, column 0
        /// Top 109, then column 1 Top 20.
        /// </summary>
        private UCBase[] getControlsInOrder()
        {
            List<UCBase> controlOrderedList = new List<UCBase>();
            foreach (View child in _layoutInterface.Children)
            {
                if (child is UCBase)
                    controlOrderedList.Add((UCBase)child);
            }
            return controlOrderedList.OrderBy(m => m.Column).ThenBy(m => m.Top).ToArray();
        }

        /// <summary>
        /// Copies the block's rendered size into _Bounds and leaves its position alone. This lets
        /// _layoutInterface_LayoutChanged and the width check there use the real size.
        /// </summary>
        private void ucElement_SizeChanged(object sender, EventArgs e)
        {
            UCBase ucElement = (UCBase)sender;

            ucElement._Bounds.Width = ucElement.Bounds.Width;
            ucElement._Bounds.Height = ucElement.Bounds.Height;
        }

        /// <summary>
        /// Puts the trash image in the canvas's bottom-right corner, makes it fully visible, and
        /// shows the dragged block's help text.
        /// </summary>
        private void ucElement_OnDragStart(object sender)
        {
            UCBase ucElement = (UCBase)sender;

            // Make trash visible
            Rectangle bounds = _imgTrash.Bounds;
            bounds.X = _layoutInterface.Width - _imgTrash.Width;
            bounds.Y = _layoutInterface.Height - _imgTrash.Height;
            _imgTrash.Layout(bounds);
            _imgTrash.Opacity = 1;

            _lblHelpDetails.Text = ucElement.HelpTxt;
            _lblHelpDetails.Opacity = 1;
        }

        /// <summary>
        /// Redraws the connectors on every drag move. When the block's _Bounds covers the centre of
        /// the trash image, the block is removed from the canvas and history, the drag-end cleanup
        /// runs straight away, and the device vibrates.
        /// </summary>
        private void ucElement_OnDragging(object sender)
        {
            redrawConnectors();

            UCBase ucElement = (UCBase)sender;
            if (ucElement._Bounds.Contains(_imgTrash.Bounds.Center))
            {
                _layoutInterface.Children.Remove(ucElement);
                _STATE_HISTORY.Remove(ucElement);
                ucElement_OnDragEnd(sender);

                Vibrate.Vibration(50);
            }
        }

        /// <summary>
        /// The fades are started without awaiting them, so the redraw happens immediately.
        /// </summary>
        private void ucElement_OnDragEnd(object sender)
        {
            _lblHelpDetails.FadeTo(0, 250);
            _imgTrash.FadeTo(0, 250);

            redrawConnectors();
        }

        /// <summary>
        /// Builds the connector lines as consecutive point pairs, with three segments and six
        /// points for each pair of neighbouring blocks in run order. It also picks the block to
        /// highlight, inflated by 2 on each side. When no index matches, RunningRect stays an empty
        /// rectangle. The result replaces the drawable's features in one assignment.
        /// </summary>
        private void redrawConnectors()
        {
            if (!_isVisible)
                return;

            List<Point> lines = new List<Point>();
            Rectangle runningRect = new Rectangle();

            UCBase cLast = null;
            UCBase[] orderedControls = getControlsInOrder();
            for (int i = 0; i < orderedControls.Length; ++i)
            {
                if (i == _currentRunningScriptIndex)
                {
                    runningRect = orderedControls[i]._Bounds.Inflate(2, 2);
                }

                if (i > 0)
                {
                    if (cLast.Column == orderedControls[i].Column)
                    {
                        // Integer arithmetic truncates here. A previous block with Bottom 100 and
                        // a next block with Top 109 give a midpoint of 100 + 9 / 2 = 104.
                        int midYPoint = cLast.Bottom + (orderedControls[i].Top - cLast.Bottom) / 2;

                        // For blocks in the same column, the line runs down from the previous
                        // block's bottom centre to the midpoint, across to the next block's
                        // centre, then down to its top. With Left 4 and Width 100 both blocks
                        // centre at x 54, so the across segment has zero length.
                        lines.Add(new Point(cLast.Left + cLast.Width / 2d, cLast.Bottom));
                        lines.Add(new Point(cLast.Left + cLast.Width / 2d, midYPoint));
                        lines.Add(new Point(cLast.Left + cLast.Width / 2d, midYPoint));
                        lines.Add(new Point(orderedControls[i].Left + orderedControls[i].Width / 2d, midYPoint));
                        lines.Add(new Point(orderedControls[i].Left + orderedControls[i].Width / 2d, midYPoint));
                        lines.Add(new Point(orderedControls[i].Left + orderedControls[i].Width / 2d, orderedControls[i].Top));
                    }
                    else
                    {
                        // For a block in a new column, the line leaves the right middle of the
                        // previous block, turns at 5 units left of the next block, runs vertically
                        // to that block's middle height, and enters its left edge.
                        int x = orderedControls[i].Left - 5;

                        lines.Add(new Point(cLast.Right, cLast.Top + cLast.Height / 2d));
                        lines.Add(new Point(x, cLast.Top + cLast.Height / 2d));
                        lines.Add(new Point(x, cLast.Top + cLast.Height / 2d));
                        lines.Add(new Point(x, orderedControls[i].Top + orderedControls[i].Height / 2d));
                        lines.Add(new Point(x, orderedControls[i].Top + orderedControls[i].Height / 2d));
                        lines.Add(new Point(orderedControls[i].Left, orderedControls[i].Top + orderedControls[i].Height / 2d));
                    }
                }

                cLast = orderedControls[i];
            }

            if (_isVisible)
            {
                _drawable.DrawFeatures = new UCDrawableFeatures()
                {
                    ConnectionLines = lines.ToArray(),
                    RunningRect = runningRect,
                };
            }
        }

        #endregion Methods

    }
}
