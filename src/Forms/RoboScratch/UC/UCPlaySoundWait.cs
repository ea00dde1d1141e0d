/*
 * Offers a script block that plays one soundboard track and holds the script until it finishes.
 * The constructor lists every file of every Soundboardv4 control in load order, and each entry
 * carries its board title and its Track_N command name. GetScriptCommand sends that command with
 * the ignoreScript argument, sleeps briefly, and loops while $TALBERELPlayingAudio is true. The
 * configuration keeps only the displayed track name.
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
    public class UCPlaySoundWait : UCBase
    {
        public static readonly Color _BG_COLOR = Color.FromRgb(252,0,252);

        private UIPicker _picker;


        /// <summary>
        /// Picker entry whose ToString returns the display name, which is also the value
        /// GetConfiguration saves.
        /// </summary>
        private class CmdObject
        {
            public string ControlName;
            public string Track_Number;
            public string Track_Name;

            public override string ToString()
            {
                return this.Track_Name;
            }
        }


        public UCPlaySoundWait()
            : base("Sound (Wait)", UCBase.SleepControlTypeEnum.IsASleep)
        {
            _TYPE = FormRoboScratch.ControlTypeEnum.PlaySoundWait;
            BackgroundColor = _BG_COLOR;

            HelpTxt = @"Plays selected sound and wait until finished";

            // Track numbers restart at zero for each soundboard, giving the position of the file
            // within that soundboard's list, as the board's Track_N command reads it.
            _picker = new UIPicker(10);
            _picker.HorizontalOptions = LayoutOptions.Fill;

            //Load up sounds available
            foreach (ConfigurationFormV2 cfSoundBoard in FormMainMenu.GetConfigurationFormByType("Soundboardv4"))
            {
                int trackNumber = 0;

                // Unlike the other pickers, this list is not sorted, so entries appear board by
                // board in file order.
                foreach (SoundBoardv4Config objSound in cfSoundBoard.SoundBoardv4.SoundBoardList)
                {
                    _picker.AddItem(new CmdObject
                    {
                        ControlName = cfSoundBoard.Title,
                        Track_Name = objSound.Filename.Replace("_", " "),
                        Track_Number = string.Format("Track_{0}", trackNumber++),
                    });
                }
            }

            _picker.SelectedIndex = 0;

            _slMain.Children.Add(_picker);
        }

        public override Item GetConfiguration()
        {
            var item = new Item();
            // The board and the track number are not stored, so restoring depends on an entry with
            // the same display name.
            item.Str1 = _picker.SelectedText;
            return item;

        }

        public override void SetConfiguration(Item item)
        {
            _picker.SelectedText = item.Str1;
        }

        public override string GetScriptCommand()
        {
            var cmdObj = (CmdObject)_picker.SelectedValue;

            var sb = new StringBuilder();
            // Board "Sounds" with its third file yields controlCommand("Sounds", "Track_2",
            // "ignoreScript");
            sb.AppendFormat("controlCommand(\"{0}\", \"{1}\", \"ignoreScript\");", cmdObj.ControlName, cmdObj.Track_Number).AppendLine();
            // The pause lets $TALBERELPlayingAudio turn true before polling begins.
            sb.AppendLine("sleep(100);");
            sb.AppendLine("while (getVar(\"$TALBERELPlayingAudio\"));");
            return sb.ToString();
        }
    }
}
