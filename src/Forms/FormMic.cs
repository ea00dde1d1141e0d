/*
 * A page that records microphone audio into one of nine shared byte-array slots and plays a slot
 * back through the first EZB's SoundV4, time-stretched when the configuration asks for it. init
 * builds the layout: title, back button, an optional joystick panel, record and play buttons, a
 * selection label and a number pad. The number pad's choice is stored in the static
 * AUDIO_BUFFER_LAST_SELECTED_ID and forwarded to an attached RoboScratch microphone block. The
 * Microphone exists only between OnAppearing and OnDisappearing. Because the buffers and the
 * selection are static, the static SendCommand can play slots for scripts without a page instance.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using ARC.Forms.UIHelpers;
using ARC.Config;
using ARC.Forms.UC;
using ARC.Scripting;

namespace ARC.Forms
{
    public class FormMic : FormMaster
    {
        /// <summary>
        /// Shared by every FormMic and by SendCommand. init and number pad selection write it, and
        /// the MicRepeat command reads it.
        /// </summary>
        public static int AUDIO_BUFFER_LAST_SELECTED_ID = 0;

        /// <summary>
        /// Track numbers 0 to 8 index these slots. Each slot starts empty, and playBuffer skips any
        /// slot shorter than 10 bytes, so an unrecorded slot plays nothing. Recordings stay for the
        /// life of the process because the array is static.
        /// </summary>
        public static byte[][] AUDIO_BUFFER = new byte[][]
        {
            new byte[0],
            new byte[0],
            new byte[0],
            new byte[0],
            new byte[0],
            new byte[0],
            new byte[0],
            new byte[0],
            new byte[0]
        };

        ConfigurationFormV2 _cf;
        UIButton _btnRepeat;
        Microphone _mic;

        UCNumberPad _numPad;
        Label _lblSelectedMsg;
        /// <summary>
        /// Each RoboScratch constructor sets one of these two fields. When one is set, number pad
        /// choices are passed to it through SetTrack.
        /// </summary>
        ARC.Forms.RoboScratch.UC.UCMicrophone _roboScratchMic;
        ARC.Forms.RoboScratch.UC.UCMicrophoneWait _roboScratchMicWait;

        public FormMic(ConfigurationFormV2 cf)
        {
            // The plain constructor shows the joystick panel and selects slot 0.
            init(cf, false, 0);
        }

        public FormMic(ConfigurationFormV2 cf, ARC.Forms.RoboScratch.UC.UCMicrophone roboScratchMic, bool hideJoystickPanel, int selectedId)
        {
            _roboScratchMic = roboScratchMic;
            init(cf, hideJoystickPanel, selectedId);
        }

        public FormMic(ConfigurationFormV2 cf, ARC.Forms.RoboScratch.UC.UCMicrophoneWait roboScratchMicWait, bool hideJoystickPanel, int selectedId)
        {
            _roboScratchMicWait = roboScratchMicWait;
            init(cf, hideJoystickPanel, selectedId);
        }

        void init(ConfigurationFormV2 cf, bool hideJoystickPanel, int selectedId)
        {

            _cf = cf;
            var lbl = new UILabel(_cf.Title, NamedSize.Medium)
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            mainLayout.Children.Add(lbl);

            var btnBack = new UIButton("Back") { HorizontalOptions = LayoutOptions.Start };
            btnBack.Clicked += btnBack_Clicked;
            mainLayout.Children.Add(btnBack);

            StackLayout micLayout = new StackLayout();
            micLayout.Orientation = StackOrientation.Horizontal;

            if (!hideJoystickPanel)
            {
                micLayout.Children.Add(new UCJoystickWithButtons());
            }

            StackLayout btnLayout = new StackLayout();
            btnLayout.Orientation = StackOrientation.Vertical;

            var btnRecord = new UIButton("Start Recording")
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Green,
                TextColor = Color.White
            };
            btnRecord.Clicked += btnRecord_Clicked;
            btnLayout.Children.Add(btnRecord);

            // Play starts hidden. OnAppearing and the record handler show it once recorded data
            // exists.
            _btnRepeat = new UIButton("   Play   ")
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false
            };
            _btnRepeat.Clicked += btnRepeat_Clicked;
            btnLayout.Children.Add(_btnRepeat);

            // Opening the page overwrites the shared selection, so a later MicRepeat command plays
            // this page's starting slot even if the user never touches the number pad.
            AUDIO_BUFFER_LAST_SELECTED_ID = selectedId;

            _lblSelectedMsg = new Label();
            _lblSelectedMsg.Text = string.Format("Selected: {0}", selectedId);
            _lblSelectedMsg.TextColor = Color.Black;
            btnLayout.Children.Add(_lblSelectedMsg);

            micLayout.Children.Add(btnLayout);

            // The number pad keeps its own LastSelectedId, which recording and the Play button
            // read, while scripts read the static field. _numPad_OnSelected keeps the two in step.
            _numPad = new UCNumberPad(selectedId);
            _numPad.OnSelected += _numPad_OnSelected;
            micLayout.Children.Add(_numPad);


            mainLayout.Children.Add(micLayout);

            var scrollview = new ScrollView();

            scrollview.Content = mainLayout;

            this.Content = scrollview;
        }

        /// <summary>
        /// Choosing a number also plays that slot right away, as an audible preview.
        /// </summary>
        void _numPad_OnSelected(int num)
        {
            AUDIO_BUFFER_LAST_SELECTED_ID = num;

            if (_roboScratchMic != null)
                _roboScratchMic.SetTrack(num);

            if (_roboScratchMicWait != null)
                _roboScratchMicWait.SetTrack(num);

            _lblSelectedMsg.Text = string.Format("Selected: {0}", num);
            playBuffer(_cf, num);
        }

        /// <summary>
        /// If creating the microphone throws, the error is logged, an alert is shown and the page
        /// pops itself. Returning early skips the Play visibility update below, which would
        /// otherwise read a null _mic.
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
                if (_mic == null)
                {
                    _mic = new Microphone();
                }
            }
            catch (Exception ex)
            {
                TALBERELManager.Log("Error initializing microphone: {0}", ex);

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Microphone Error", ex.Message, "Ok");
                    await this.Navigation.PopAsync();
                    return;
                });

                return;

            }

            // Play is offered only when the microphone reports recorded data.
            _btnRepeat.IsVisible = _mic.HasRecordedData;

            base.OnAppearing();

        }

        /// <summary>
        /// The microphone is released whenever the page is hidden, and the next OnAppearing creates
        /// a fresh one.
        /// </summary>
        protected override void OnDisappearing()
        {
            if (_mic != null)
            {
                _mic.Dispose();
                _mic = null;
            }

            base.OnDisappearing();
        }

        /// <summary>
        /// id must be a valid index into AUDIO_BUFFER. The number pad supplies it, and SendCommand
        /// checks only the upper bound. Playback always goes to EZBs[0]. With time stretch on, the
        /// configured loop count and sample size are passed to the filter before playing.
        /// </summary>
        private static void playBuffer(ConfigurationFormV2 cf, int id)
        {
            if (AUDIO_BUFFER[id].Length < 10) return;

            if (cf.Mic.TimeStrech)
                TALBERELManager.EZBs[0].SoundV4.PlayData(TALBEREL.SoundFilters.TimeStretch(AUDIO_BUFFER[id], cf.Mic.TimeStretchLoopCount, cf.Mic.TimeStretchSampleSize));
            else
                TALBERELManager.EZBs[0].SoundV4.PlayData(AUDIO_BUFFER[id]);
        }

        void btnBack_Clicked(object sender, EventArgs e)
        {
            this.Navigation.PopAsync();
        }

        /// <summary>
        /// Toggles recording. If recording is running, it awaits the stopped data and stores it.
        /// Otherwise it starts a recording. Button changes are posted to the main thread, since
        /// they run after an await.
        /// </summary>
        async void btnRecord_Clicked(object sender, EventArgs e)
        {
            var btn = (UIButton)sender;

            if (_mic.IsRecording)
            {
                // The slot is read when recording stops, so changing the number pad selection
                // mid-recording stores the audio in the newly chosen slot.
                AUDIO_BUFFER[_numPad.LastSelectedId] = await _mic.StopRecording();

                Device.BeginInvokeOnMainThread(() =>
                {
                    btn.Text = "Start Recording";

                    btn.BackgroundColor = Color.Green;
                    btn.TextColor = Color.White;

                    _btnRepeat.IsVisible = true;
                });

            }
            else
            {
                _mic.StartRecording();

                Device.BeginInvokeOnMainThread(() =>
                {
                    btn.Text = "Stop Recording";

                    btn.BackgroundColor = Color.Red;
                    btn.TextColor = Color.White;

                    _btnRepeat.IsVisible = false;
                });

            }
        }

        /// <summary>
        /// Plays the selected slot, then flashes the button. It jumps to 0.1 opacity and 1.2 scale,
        /// and both animate back to normal together over 500 ms.
        /// </summary>
        async void btnRepeat_Clicked(object sender, EventArgs e)
        {
            var btn = (UIButton)sender;

            btn.Opacity = .1;
            btn.Scale = 1.2;

            playBuffer(_cf, _numPad.LastSelectedId);

            await Task.WhenAll(
                btn.ScaleTo(1, 500),
                btn.FadeTo(1.0, 500)
            );
        }

        /// <summary>
        /// Entry point for script commands. MicRepeat plays the last selected slot, and "track_N"
        /// plays slot N. Any error, including a bad number, is logged and not rethrown.
        /// </summary>
        public static void SendCommand(ConfigurationFormV2 cf, string windowCommand, params string[] values)
        {
            try
            {
                // The match ignores case and plays the static selection, which is the slot last
                // picked on any FormMic or set when one opened.
                if (windowCommand.Equals(ControlCommands.MicRepeat, StringComparison.CurrentCultureIgnoreCase))
                {
                    playBuffer(cf, AUDIO_BUFFER_LAST_SELECTED_ID);
                }
                else if (windowCommand.ToLower().StartsWith("track_"))
                {
                    // Example: "TRACK_3" lowercases to "track_3" and loses its prefix, leaving
                    // "3", so slot 3 plays. "track_9" yields 9, which is not below the length of
                    // 9, so the method returns without playing or logging.
                    int id = Convert.ToInt32(windowCommand.ToString().ToLower().Replace("track_", string.Empty));

                    if (id >= AUDIO_BUFFER.Length) return;

                    playBuffer(cf, id);
                }

                else
                {
                    throw new Exception("Unsupported command: " + windowCommand.ToString());
                }
            }
            catch (Exception ex)
            {
                TALBERELManager.Log("Microphone Control Error: {0}", ex.Message);
            }
        }
    }
}
