/*
 * Joystick that drives the robot's movement. Every position change picks one command. Forward or
 * reverse is chosen when Y leaves the dead zone, set by Sensitivity. Otherwise a right or left
 * turn is chosen when X leaves it, or stop when both axes are inside it. With speed control on,
 * wheel speeds come from the joystick position and MaxSpeed.
 */
using TALBEREL;
using System;
using System.Linq;
using Xamarin.Forms;

namespace ARC.Forms.UC
{
    public class UCJoystickPad : UCJoystick
    {
        Config.Sub.InterfaceBuilderCfgObject _cfg = null;

        public UCJoystickPad(Config.Sub.InterfaceBuilderCfgObject cfg, float multiX, float multiY)
            : base(cfg.GUID, cfg.ImageStopped, cfg.ImageRunning,
            (int)(cfg.ButtonHeight * multiY),
            (int)(cfg.ButtonWidth * multiX),
            cfg.ResetWhenReleased)
        {
            _cfg = cfg;
            OnChanged += UCJoystickPad_OnChanged;
        }

        private void UCJoystickPad_OnChanged(UCJoystick sender)
        {
            int leftSpeed = 0;
            int rightSpeed = 0;
            int totalSpeed = 0;

            if (_cfg.SpeedControlEnabled)
            {
                
                // Only one of leftSpeed and rightSpeed is computed, for the side X leans to;
                // totalSpeed comes from Y. RemapScalar gets Sensitivity to 1 (or its negatives) as
                // the input range and 0 to MaxSpeed as the output range.
                if (Position_X > 0)
                    leftSpeed = (int)Functions.RemapScalar(Position_X, (float)_cfg.Sensitivity, 1.0f, 0.0f, _cfg.MaxSpeed);
                else
                    rightSpeed = (int)Functions.RemapScalar(Position_X, -(float)_cfg.Sensitivity, -1.0f, 0.0f, _cfg.MaxSpeed);
                if (Position_Y < 0)
                    totalSpeed = (int)Functions.RemapScalar(Position_Y, -(float)_cfg.Sensitivity, -1f, 0f, _cfg.MaxSpeed);
                else
                    totalSpeed = (int)Functions.RemapScalar(Position_Y, (float)_cfg.Sensitivity, 1f, 0f, _cfg.MaxSpeed);
            }
            else
            {
                leftSpeed = _cfg.MaxSpeed;
                rightSpeed = _cfg.MaxSpeed;
            }

            // Y is tested before X, so any vertical push past Sensitivity drives forward or
            // reverse and X only trims the speeds. Positive Y reverses and negative Y goes
            // forward.
            if (Position_Y > (float)_cfg.Sensitivity)
            {
                if (_cfg.SpeedControlEnabled)
                {
                    // The turning side's speed is taken from the total and floored at 0. For
                    // example, totalSpeed 200 with leftSpeed 50 and rightSpeed 0 gives changedLeft
                    // 150 and changedRight 200. Both are cast to byte, so values over 255 wrap.
                    int changedLeft = Math.Max(totalSpeed - leftSpeed, 0);
                    int changedRight = Math.Max(totalSpeed - rightSpeed, 0);
                    TALBERELManager.MovementManager.GoReverse((byte)(changedRight), (byte)(changedLeft));
                }
                else
                    TALBERELManager.MovementManager.GoReverse();
            }
            else if (Position_Y < -(float)_cfg.Sensitivity)
            {
                if (_cfg.SpeedControlEnabled)
                {
                    int changedLeft = Math.Max(totalSpeed - leftSpeed, 0);
                    int changedRight = Math.Max(totalSpeed - rightSpeed, 0);
                    TALBERELManager.MovementManager.GoForward((byte)(changedRight), (byte)(changedLeft));
                }
                else
                    TALBERELManager.MovementManager.GoForward();
            }
            else if (Position_X > (float)_cfg.Sensitivity && !_cfg.DisableLeftRight)
            {
                if (_cfg.SpeedControlEnabled)
                    TALBERELManager.MovementManager.GoRight((byte)(leftSpeed));
                else
                    TALBERELManager.MovementManager.GoRight();
            }
            else if (Position_X < -(float)_cfg.Sensitivity && !_cfg.DisableLeftRight)
            {
                if (_cfg.SpeedControlEnabled)
                    TALBERELManager.MovementManager.GoLeft((byte)(rightSpeed));
                else
                    TALBERELManager.MovementManager.GoLeft();
            }
            else if (Position_X > -(float)_cfg.Sensitivity && Position_X < (float)_cfg.Sensitivity && Position_Y > -(float)_cfg.Sensitivity && Position_Y < (float)_cfg.Sensitivity)
            {
                TALBERELManager.MovementManager.GoStop();
            }
        }
    }
}
