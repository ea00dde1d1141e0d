/*
 * Builds a hidden vertical panel with movement and servo tracking switches for face tracking. The
 * switches are seeded from the camera device settings of the shared configuration form, and each
 * toggle writes its flag straight back. Turning movement tracking off also stops the robot.
 */
using Xamarin.Forms;
using ARC.Forms.UIHelpers;

namespace ARC.Forms.CameraSettings
{
    class FaceTracking : StackLayout
    {

        /// <summary>
        /// Shared configuration form that both toggle handlers mutate in place.
        /// </summary>
        ARC.Config.ConfigurationFormV2 _cf;

        public FaceTracking(ARC.Config.ConfigurationFormV2 cf)
        {
            _cf = cf;

            Orientation = StackOrientation.Vertical;
            IsVisible = false;



            UILabelSwitchRow uiSwitchMovementTracking = new UILabelSwitchRow("Movement Tracking", _cf.CameraDevice.CameraMovementTracking);
            uiSwitchMovementTracking.Switch.Toggled += switchMovement_Toggled;
            Children.Add(uiSwitchMovementTracking);

            UILabelSwitchRow uiSwitchServoTracking = new UILabelSwitchRow("Servo Tracking", _cf.CameraDevice.CameraServoTracking);
            uiSwitchServoTracking.Switch.Toggled += switchServo_Toggled;
            Children.Add(uiSwitchServoTracking);

        }


        /// <summary>
        /// Copies the switch state into CameraServoTracking with no other side effect.
        /// </summary>
        void switchServo_Toggled(object sender, ToggledEventArgs e)
        {
            var switchControl = (Switch)sender;
            _cf.CameraDevice.CameraServoTracking = switchControl.IsToggled;
        }

        private void switchMovement_Toggled(object sender, ToggledEventArgs e)
        {
            var switchControl = (Switch)sender;

            if (!switchControl.IsToggled)
            {
                // Movement is halted before the flag is cleared, so disabling tracking stops the
                // robot.
                TALBERELManager.MovementManager.GoStop();
            }

            _cf.CameraDevice.CameraMovementTracking = switchControl.IsToggled;


        }

    }
}
