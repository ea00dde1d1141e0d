/*
 * Builds a hidden vertical panel with two labelled switches. Their starting states come from the
 * camera device's movement tracking and servo tracking flags, and each toggle handler writes the
 * new switch state straight back to its flag. The panel starts invisible, so whatever hosts it
 * must set IsVisible before the switches can be seen.
 */
using ARC.Config;
using ARC.Forms.UIHelpers;
using Xamarin.Forms;

namespace ARC.Forms.CameraSettings
{
    class MultiColorTracking : StackLayout
    {
        private ConfigurationFormV2 _cf;

        public MultiColorTracking(ConfigurationFormV2 cf)
        {
            _cf = cf;

            this.Orientation = StackOrientation.Vertical;
            this.IsVisible = false;

            var rowMovement = new UILabelSwitchRow("Movement Tracking", _cf.CameraDevice.CameraMovementTracking);
            rowMovement.Switch.Toggled += switchMovement_Toggled;
            this.Children.Add(rowMovement);

            var rowServo = new UILabelSwitchRow("Servo Tracking", _cf.CameraDevice.CameraServoTracking);
            rowServo.Switch.Toggled += switchServo_Toggled;
            this.Children.Add(rowServo);
        }

        private void switchServo_Toggled(object sender, ToggledEventArgs e)
        {
            var sw = (Switch)sender;
            _cf.CameraDevice.CameraServoTracking = sw.IsToggled;
        }

        private void switchMovement_Toggled(object sender, ToggledEventArgs e)
        {
            var sw = (Switch)sender;

            // Turning movement tracking off calls GoStop before the flag is cleared; turning it on
            // only sets the flag and starts nothing here.
            if (!sw.IsToggled)
            {
                TALBERELManager.MovementManager.GoStop();
            }
            _cf.CameraDevice.CameraMovementTracking = sw.IsToggled;
        }
    }
}
