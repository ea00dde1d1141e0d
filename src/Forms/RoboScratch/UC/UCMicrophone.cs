/*
 * Offers a script block that plays one of nine recorded microphone tracks without waiting for it
 * to finish. The constructor finds the Mic control's title and shows a tappable "Play: N" label.
 * Tapping opens FormMic for that control and passes it this block and the current track index. The
 * configuration saves the track index plus all nine slots of the static FormMic.AUDIO_BUFFER, and
 * restoring writes them back into that buffer, so the audio is shared rather than held by each
 * block.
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
    public class UCMicrophone : UCBase
    {
        public static readonly Color _BG_COLOR = Color.Purple;

        private string _controlName;
        private Label _btnOpen;

        private int _selectedMicIndex;


        public UCMicrophone()
            : base("Mic", UCBase.SleepControlTypeEnum.RequiresASleep)
        {
            _TYPE = FormRoboScratch.ControlTypeEnum.Microphone;
            BackgroundColor = _BG_COLOR;

            HelpTxt = @"Play recorded audio in the background";

            // With several Mic controls the last one enumerated wins. With none, the name is left
            // unset.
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

        private async void _btnOpen_Clicked()
        {
            var page = new FormMic(FormMainMenu.GetConfigurationFormByName(_controlName),
                this, true, _selectedMicIndex);
            await Navigation.PushAsync(page, false);

        }

        /// <summary>
        /// Keeps the index the script uses and the label text in step; SetTrack(3) shows "Play: 3".
        /// </summary>
        public void SetTrack(int num)
        {
            _selectedMicIndex = num;
            _btnOpen.Text = string.Format("Play: {0}", num);
        }


        public override Item GetConfiguration()
        {
            var item = new Item();
            item.Num1 = _selectedMicIndex;

            // Slots 0 to 8 of the shared buffer map to Audio1 through Audio9, so each saved block
            // carries all nine recordings, not only its own track.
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
            // Index 3 with control "Mic" yields controlCommand("Mic", "Track_3"); with no trailing
            // newline and no wait.
            sb.AppendFormat("controlCommand(\"{0}\", \"Track_{1}\");", _controlName, _selectedMicIndex);
            return sb.ToString();
        }
    }
}
