/*
 * Joystick that drives two servos: each position change sends X to the servo in ServoX and Y to
 * the servo in ServoY, giving -1 to 1 as the joystick's range.
 */
using TALBEREL;
using Xamarin.Forms;

namespace ARC.Forms.UC
{
    public class UCServoPad : UCJoystick
    {
        Config.Sub.InterfaceBuilderCfgObject _cfg = null;

        public UCServoPad(Config.Sub.InterfaceBuilderCfgObject cfg, float multiX, float multiY)
            : base(cfg.GUID, cfg.ImageStopped, cfg.ImageRunning,
            (int)(cfg.ButtonHeight * multiY),
            (int)(cfg.ButtonWidth * multiX),
            cfg.ResetWhenReleased)
        {
            _cfg = cfg;
            OnChanged += UCServoPad_OnChanged;
        }

        private void UCServoPad_OnChanged(UCJoystick sender)
        {
            // Both axes are sent on every change, even when only one of them moved.
            TALBERELManager.SetServoPositionScalar(_cfg.ServoX, -1f, 1f, sender.Position_X);
            TALBERELManager.SetServoPositionScalar(_cfg.ServoY, -1f, 1f, sender.Position_Y);
        }
    }

}
