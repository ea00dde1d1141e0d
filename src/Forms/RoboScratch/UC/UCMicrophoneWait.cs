/*
 * Offers a script block that plays one of nine recorded microphone tracks and holds the script
 * until playback ends. The setup, the tap that opens FormMic, and saving through the static
 * FormMic.AUDIO_BUFFER work the same as in the non-waiting microphone block; only the script
 * differs. GetScriptCommand emits the Track_N command, a short sleep, and a loop that spins while
 * $TALBERELPlayingAudio is true.
 */
using System;
using System.Text;

using Xamarin.Forms;

using TALBEREL;
using TALBEREL.CameraDetection;

using ARC.Config;
using ARC.Config.Sub;
using ARC.Forms.RoboScratch.Utility;
using ARC.Forms.UIHelpers;
using ARC.Services.AutoPosition;

namespace ARC.Forms.RoboScratch.UC
{
    public class UCMicrophoneWait : UCBase
    {
        public static readonly Color _BG_COLOR = Color.Maroon;

        private string _controlName;
        private Label _btnOpen;

        private int _selectedMicIndex;


        public UCMicrophoneWait()
            : base("Mic (Wait)", UCBase.SleepControlTypeEnum.IsASleep)
        {
            _TYPE = FormRoboScratch.ControlTypeEnum.MicrophoneWait;
            BackgroundColor = _BG_COLOR;

            HelpTxt = @"Play recorded audio and wait for it to finish";

            // Only one title is kept: that of the last Mic control enumerated, or none if no such
            // control exists.
            foreach (ConfigurationFormV2 cfMic in FormMainMenu.GetConfigurationFormByType("Mic"))
            {
                _controlName = cfMic.Title;
            }

            _btnOpen = new Label();
            _btnOpen.TextColor = Color.White;
            _btnOpen.HorizontalTextAlignment = TextAlignment.Center;
            _btnOpen.HorizontalOptions = LayoutOptions.Fill;

            _btnOpen.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => { _btnOpen_Clicked(); })
            });

            SetTrack(0);
            _slMain.Children.Add(_btnOpen);
        }

        /// <summary>
        /// Opens the recorder page for the chosen control and hands it this block and the current
        /// index. The page is pushed without animation.
        /// </summary>
        private async void _btnOpen_Clicked()
        {
            var page = new FormMic(FormMainMenu.GetConfigurationFormByName(_controlName),
                this, true, _selectedMicIndex);
            await Navigation.PushAsync(page, false);

        }

        /// <summary>
        /// Sets the index the script will play and the label that shows it; for example, 5 gives
        /// "Play: 5".
        /// </summary>
        public void SetTrack(int num)
        {
            _selectedMicIndex = num;
            _btnOpen.Text = string.Format("Play: {0}", num);
        }


        /// <summary>
        /// Saves the track index in Num1 and the nine shared buffer slots in Audio1 to Audio9.
        /// </summary>
        public override Item GetConfiguration()
        {
            var item = new Item();
            item.Num1 = _selectedMicIndex;

            item.Audio1 = FormMic.AUDIO_BUFFER[0];
            item.Audio2 = FormMic.AUDIO_BUFFER[1];
            item.Audio3 = FormMic.AUDIO_BUFFER[2];
            item.Audio4 = FormMic.AUDIO_BUFFER[3];
            item.Audio5 = FormMic.AUDIO_BUFFER[4];
            item.Audio6 = FormMic.AUDIO_BUFFER[5];
            item.Audio7 = FormMic.AUDIO_BUFFER[6];
            item.Audio8 = FormMic.AUDIO_BUFFER[7];
            item.Audio9 = FormMic.AUDIO_BUFFER[8];
            return item;
        }

        public override void SetConfiguration(Item item)
        {
            // The index is restored first, and the buffer writes that follow replace what the
            // shared buffer held.
            SetTrack(item.Num1);

            FormMic.AUDIO_BUFFER[0] = item.Audio1;
            FormMic.AUDIO_BUFFER[1] = item.Audio2;
            FormMic.AUDIO_BUFFER[2] = item.Audio3;
            FormMic.AUDIO_BUFFER[3] = item.Audio4;
            FormMic.AUDIO_BUFFER[4] = item.Audio5;
            FormMic.AUDIO_BUFFER[5] = item.Audio6;
            FormMic.AUDIO_BUFFER[6] = item.Audio7;
            FormMic.AUDIO_BUFFER[7] = item.Audio8;
            FormMic.AUDIO_BUFFER[8] = item.Audio9;
        }

        public override string GetScriptCommand()
        {
            var sb = new StringBuilder();

            // Index 2 with control "Mic" gives controlCommand("Mic", "Track_2"); on its own line,
            // ahead of the sleep and the wait loop.
            sb.AppendFormat("controlCommand(\"{0}\", \"Track_{1}\");", _controlName, _selectedMicIndex).AppendLine();

            // The short sleep gives playback time to set $TALBERELPlayingAudio before the loop polls
            // it; without it, the loop could exit at once.
            sb.AppendLine("sleep(100);");
            sb.Append("while (getVar(\"$TALBERELPlayingAudio\"));");
            return sb.ToString();
        }
    }
}
