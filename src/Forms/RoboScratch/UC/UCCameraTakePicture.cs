/*
 * Builds a RoboScratch block with no settings that emits a CameraSnapshot control command for each
 * CameraDevice configuration form, so its stored Item is empty and restoring one does nothing.
 */
using ARC.Forms.RoboScratch.Utility;
using ARC.Forms.UIHelpers;
using System.Text;
using Xamarin.Forms;

namespace ARC.Forms.RoboScratch.UC
{
    public class UCCameraTakePicture : UCBase
    {
        public static readonly Color _BG_COLOR = Color.Navy;

        public UCCameraTakePicture()
            : base("Take Photo", SleepControlTypeEnum.DoesntMatter)
        {
            _TYPE = FormRoboScratch.ControlTypeEnum.CameraTakePicture;
            this.BackgroundColor = _BG_COLOR;
            HelpTxt = "Save a photo to the album from the robot's camera";
        }

        public override Item GetConfiguration()
        {
            Item item = new Item();
            return item;
        }

        public override void SetConfiguration(Item item)
        {
        }

        public override string GetScriptCommand()
        {
            StringBuilder sb = new StringBuilder();
            // Commands are joined without line breaks; with no camera forms the result is an empty
            // string.
            foreach (var form in FormMainMenu.GetConfigurationFormByType("CameraDevice"))
            {
                sb.AppendFormat("controlCommand(\"{0}\", \"CameraSnapshot\");", form.Title);
            }
            return sb.ToString();
        }
    }
}
