/*
 * Builds a hidden vertical panel of color-tracking settings, seeding each control from the camera
 * device settings of the given configuration form. Each handler writes one CameraDevice property
 * straight back to that shared form. Turning movement tracking off also stops movement.
 */
using System;
using Xamarin.Forms;
using ARC.Forms.UIHelpers;

namespace ARC.Forms.CameraSettings
{
    class ColorTracking : StackLayout
    {
        /// <summary>
        /// Shared configuration form. The constructor reads initial values from it, and every
        /// handler mutates it in place.
        /// </summary>
        ARC.Config.ConfigurationFormV2 _cf;

        public ColorTracking(ARC.Config.ConfigurationFormV2 cf)
        {
            _cf = cf;

            Orientation = StackOrientation.Vertical;
            // Starts hidden, so it shows only once IsVisible is set true.
            IsVisible = false;

            UILabelSwitchRow uiSwitchMovementTracking = new UILabelSwitchRow("Movement Tracking", _cf.CameraDevice.CameraMovementTracking);
            uiSwitchMovementTracking.Switch.Toggled += switchMovement_Toggled;
            Children.Add(uiSwitchMovementTracking);

            UILabelSwitchRow uiSwitchServoTracking = new UILabelSwitchRow("Servo Tracking", _cf.CameraDevice.CameraServoTracking);
            uiSwitchServoTracking.Switch.Toggled += switchServo_Toggled;
            Children.Add(uiSwitchServoTracking);

            UILabelPickerRow uiColorPicker = new UILabelPickerRow("Tracking Color");

            // Adds every ColorEnum member, using its name as the item text and the enum value
            // itself as the stored value.
            foreach (TALBEREL.CameraDetection.ColorDetection.ColorEnum cColor in Enum.GetValues(typeof(TALBEREL.CameraDetection.ColorDetection.ColorEnum)))
            {
                uiColorPicker.Picker.AddItem(cColor.ToString(), cColor);
            }
            uiColorPicker.Picker.SelectedIndexChanged += Picker_SelectedIndexChanged;
            uiColorPicker.Picker.SelectedValue = cf.CameraDevice.CameraColorTrackColor;

            Children.Add(uiColorPicker);

            UILabelSliderRow uiObjectBrightness = new UILabelSliderRow("Object Brightness");
            uiObjectBrightness.Slider.BackgroundColor = Color.White;
            // Maximum is set before Minimum because the default Maximum is 1, and a Xamarin.Forms
            // Slider rejects a Minimum that is not below its Maximum.
            uiObjectBrightness.Slider.Maximum = 255;
            uiObjectBrightness.Slider.Minimum = 1;
            // The slider is inverted: a stored brightness of 200 shows as 55. A stored 255 would
            // give 0, which the slider clamps to its Minimum of 1. ValueChanged is attached only
            // afterwards, so this seeding writes nothing back.
            uiObjectBrightness.Slider.Value = 255 - _cf.CameraDevice.CameraColorTrackBrightness;
            uiObjectBrightness.Slider.ValueChanged += Slider_ValueChanged;
            Children.Add(uiObjectBrightness);
        }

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
                // Movement is halted before the flag is cleared, so switching tracking off also
                // stops the robot.
                TALBERELManager.MovementManager.GoStop();
            }

            _cf.CameraDevice.CameraMovementTracking = switchControl.IsToggled;


        }


        private void Slider_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            var control = (Slider)sender;

            // Reverses the constructor's inversion, so slider values 1..255 store 254..0. For
            // example, slider 55 stores 200.
            _cf.CameraDevice.CameraColorTrackBrightness = 255 - (int)control.Value;
        }


        private void Picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            var control = (UIPicker)sender;

            // Casts back the ColorEnum value that the constructor stored with AddItem.
            _cf.CameraDevice.CameraColorTrackColor = (TALBEREL.CameraDetection.ColorDetection.ColorEnum)control.SelectedValue;

        }

    }
}
