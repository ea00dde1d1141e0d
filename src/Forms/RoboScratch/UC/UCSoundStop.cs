/*
 * Offers a script block with no settings that stops playback on every Soundboardv4 control. It
 * saves an empty item and ignores the item it is given.
 */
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
    public class UCSoundStop: UCBase
    {
        public static readonly Color _BG_COLOR = Color.FromRgb(128,128,255);

        


        public UCSoundStop()
            : base("Sound Stop", UCBase.SleepControlTypeEnum.DoesntMatter)
        {
            _TYPE = FormRoboScratch.ControlTypeEnum.SoundStop;
            BackgroundColor = _BG_COLOR;

            HelpTxt = @"Stops sound that is currently playing";
        }

        public override Item GetConfiguration()
        {
            var item = new Item();
            return item;
        }

        public override void SetConfiguration(Item item)
        {
            
        }

        public override string GetScriptCommand()
        {
            var sb = new StringBuilder();
            // Writes one Stop line per soundboard, so two boards give two lines. With no
            // soundboard the script is empty.
            foreach (var cfSoundBoard in FormMainMenu.GetConfigurationFormByType("Soundboardv4"))
            {
                sb.AppendFormat("controlCommand(\"{0}\", \"Stop\");", cfSoundBoard.Title).AppendLine();
            }
            return sb.ToString();
        }
    }
}
