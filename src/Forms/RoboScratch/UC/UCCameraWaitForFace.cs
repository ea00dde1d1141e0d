/*
 * Builds the script step that blocks until a camera reports face tracking. The step has no
 * settings, so GetConfiguration returns an empty Item and SetConfiguration ignores its input. All
 * of its behaviour comes from GetScriptCommand.
 */
using ARC.Forms.RoboScratch.Utility;
using System.Text;
using Xamarin.Forms;

namespace ARC.Forms.RoboScratch.UC
{
    public class UCCameraWaitForFace : UCBase
    {
        public readonly static Color _BG_COLOR = Color.FromRgb(128, 0, 128);

        public UCCameraWaitForFace() : base("Wait For Face", SleepControlTypeEnum.IsASleep)
        {
            _TYPE = FormRoboScratch.ControlTypeEnum.CameraWaitForFace;

            BackgroundColor = _BG_COLOR;
            HelpTxt = "Wait until the camera detects a face";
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
            // Emits one block per camera configuration form. With no camera forms the step yields
            // an empty string, and with several the script waits on each camera in turn.
            foreach (var conFrm in FormMainMenu.GetConfigurationFormByType("CameraDevice"))
            {
                sb.AppendFormat("controlCommand(\"{0}\", \"CameraMovementTrackDisable\");", conFrm.Title); sb.AppendLine();
                sb.AppendFormat("controlCommand(\"{0}\", \"CameraUseTrackingScripts\", false);", conFrm.Title); sb.AppendLine();
                sb.AppendFormat("controlCommand(\"{0}\", \"CameraFaceTracking\");", conFrm.Title); sb.AppendLine();

                // This empty-bodied loop spins until the tracking flag turns true. The two lines
                // after it then switch tracking off and turn tracking scripts back on, undoing the
                // first two lines of the block.
                sb.AppendLine("while (!getVar(\"$CameraIsTracking\"));");

                sb.AppendFormat("controlCommand(\"{0}\", \"CameraDisableTracking\");", conFrm.Title); sb.AppendLine();
                sb.AppendFormat("controlCommand(\"{0}\", \"CameraUseTrackingScripts\", true);", conFrm.Title); sb.AppendLine();
            }

            return sb.ToString();
        }
    }
}
