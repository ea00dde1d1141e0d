/*
 * Offers a script block that pauses until a camera reports it is tracking a chosen color. The
 * picker lists every ColorDetection.ColorEnum value, and the configuration saves that enum value
 * directly. For each CameraDevice control, GetScriptCommand writes a sequence that switches off
 * movement tracking and tracking scripts, starts color tracking, and loops until $CameraIsTracking
 * turns true. It then stops tracking and turns the scripts back on.
 */
using System;
using System.Text;

using Xamarin.Forms;

using TALBEREL;
using TALBEREL.CameraDetection;

using ARC.Forms.RoboScratch.Utility;
using ARC.Forms.UIHelpers;
using ARC.Config;

namespace ARC.Forms.RoboScratch.UC
{
    public class UCCameraWaitForColor : UCBase
    {
        public static readonly Color _BG_COLOR = Color.FromRgb(0, 128, 128);

        private UIPicker _picker;

        public UCCameraWaitForColor()
            : base("Wait For Color",UCBase.SleepControlTypeEnum.IsASleep)
        {
            _TYPE = FormRoboScratch.ControlTypeEnum.CameraWaitForColor;
            BackgroundColor = _BG_COLOR;

            HelpTxt = @"Wait until the camera detects the specified color";

            _picker = new UIPicker();
            _picker.HorizontalOptions = LayoutOptions.Fill;

            foreach(var color in ((ColorDetection.ColorEnum[])Enum.GetValues(typeof(ColorDetection.ColorEnum))))
            {
                _picker.AddItem(color);       
            }

            _picker.SelectedIndex = 0;

            _slMain.Children.Add(_picker);
        }

        public override Item GetConfiguration()
        {
            var item = new Item();
            item.ColorEnum = (ColorDetection.ColorEnum)_picker.SelectedValue;
            return item;
        }

        public override void SetConfiguration(Item item)
        {
            _picker.SelectedValue = item.ColorEnum;
        }

        public override string GetScriptCommand()
        {
            ColorDetection.ColorEnum colorEumValue = (ColorDetection.ColorEnum)_picker.SelectedValue;

            var sb = new StringBuilder();
            // Cameras are handled one after another, so with two cameras the script waits on the
            // first before arming the second. With no camera the result is an empty string.
            foreach (var cfCamera in FormMainMenu.GetConfigurationFormByType("CameraDevice"))
            {
                sb.AppendFormat("controlCommand(\"{0}\", \"CameraMovementTrackDisable\");", cfCamera.Title).AppendLine();
                sb.AppendFormat("controlCommand(\"{0}\", \"CameraUseTrackingScripts\", false);", cfCamera.Title).AppendLine();

                // The enum value goes through string formatting, which writes its member name as
                // the argument.
                sb.AppendFormat("controlCommand(\"{0}\", \"CameraColorTracking\", \"{1}\");", cfCamera.Title, colorEumValue).AppendLine();
                sb.AppendLine("while (!getVar(\"$CameraIsTracking\"));");
                sb.AppendFormat("controlCommand(\"{0}\", \"CameraDisableTracking\");", cfCamera.Title).AppendLine();
                sb.AppendFormat("controlCommand(\"{0}\", \"CameraUseTrackingScripts\", true);", cfCamera.Title).AppendLine();
            }
            return sb.ToString();  
        }
    }
}
