/*
 * Builds a RoboScratch block that lists every sound of every Soundboardv4 configuration form and
 * emits a control command that plays the chosen track. Each entry records its form title, a
 * Track_N command name, and the file name with underscores turned into spaces; that name is the
 * text saved and restored through Item.Str1.
 */
using ARC.Config;
using ARC.Config.Sub;
using ARC.Forms.RoboScratch.Utility;
using ARC.Forms.UIHelpers;
using System;
using System.Text;
using Xamarin.Forms;

namespace ARC.Forms.RoboScratch.UC
{
    public class UCPlaySound : UCBase
    {
        public static readonly Color _BG_COLOR = Color.FromRgb(192, 0, 192);

        private class CmdObject
        {
            public string ControlName;
            public string Track_Number;
            public string Track_Name;

            public override string ToString()
            {
                return Track_Name;
            }
        }

        private UIPicker _picker;

        public UCPlaySound()
            : base("Sound", SleepControlTypeEnum.RequiresASleep)
        {
            _TYPE = FormRoboScratch.ControlTypeEnum.PlaySound;
            this.BackgroundColor = _BG_COLOR;
            HelpTxt = "Plays selected sound in the background";

            _picker = new UIPicker(10);
            _picker.HorizontalOptions = LayoutOptions.Fill;

            foreach (ConfigurationFormV2 form in FormMainMenu.GetConfigurationFormByType("Soundboardv4"))
            {
                // Numbering restarts at 0 for each form and follows the order of that form's sound
                // list, so the third sound is Track_2.
                int trackNumber = 0;

                foreach (SoundBoardv4Config sb in form.SoundBoardv4.SoundBoardList)
                {
                    _picker.AddItem(new CmdObject()
                    {
                        ControlName = form.Title,
                        Track_Name = sb.Filename.Replace("_", " "),
                        Track_Number = string.Format("Track_{0}", trackNumber)
                    });
                                
                    trackNumber++;
                }
            }

            _picker.SelectedIndex = 0;

            _slMain.Children.Add(_picker);
        }

        public override Item GetConfiguration()
        {
            Item item = new Item();
            item.Str1 = _picker.SelectedText;
            return item;
        }

        public override void SetConfiguration(Item item)
        {
            _picker.SelectedText = item.Str1;
        }

        public override string GetScriptCommand()
        {
            CmdObject cmd = (CmdObject)_picker.SelectedValue;
            StringBuilder sb = new StringBuilder();
            // The command is the track name for the owning form, with ignoreScript passed as a
            // third argument.
            sb.AppendFormat("controlCommand(\"{0}\", \"{1}\", \"ignoreScript\");", cmd.ControlName, cmd.Track_Number);
            return sb.ToString();
        }
    }
}
