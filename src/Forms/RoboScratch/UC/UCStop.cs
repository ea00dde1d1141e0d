/*
 * Step with no settings that emits one line stopping movement. Its configuration is empty, so a
 * saved workspace keeps only its type and bounds.
 */
using TALBEREL.CameraDetection;
using ARC.Forms.UIHelpers;
using Xamarin.Forms;
using ARC.Forms.RoboScratch.Utility;

namespace ARC.Forms.RoboScratch.UC
{
    public class UCStop : UCBase
    {
        public readonly static Color _BG_COLOR = Color.FromRgb(255, 64, 0);

        public UCStop() : base("Stop", SleepControlTypeEnum.IsASleep)
        {
            _TYPE = FormRoboScratch.ControlTypeEnum.Stop;

            BackgroundColor = _BG_COLOR;
            HelpTxt = "Stops the robot from moving";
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
            var sb = new StringBuilderV2(false);
            // This one line is the whole script for the step, with no speed or delay.
            sb.AppendLine("Movement.stop();");
            return sb.ToString();
        }
    }
}
