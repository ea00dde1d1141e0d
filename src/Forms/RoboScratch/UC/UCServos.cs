/*
 * Offers a script block that moves servos to a stored frame and waits until the move completes.
 * The constructor names a new frame with a fresh GUID and finds the first AutoPosition control,
 * falling back to the first AutoPositionNoMovement one. It then adds the frame to that service's
 * config, filled with the servos' current positions. Tapping Edit opens the frame editor, the
 * configuration saves the frame object itself, and GetScriptCommand runs the frame by name and
 * polls $AutoPositionStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Xamarin.Forms;

using TALBEREL;
using TALBEREL.CameraDetection;

using ARC.Config;
using ARC.Config.Sub;
using ARC.Forms.RoboScratch.Utility;
using ARC.Forms.UIHelpers;
using ARC.Services.AutoPosition;
using ARC.Forms.RoboScratch;

namespace ARC.Forms.RoboScratch.UC
{
    public class UCServos : UCBase
    {
        public static readonly Color _BG_COLOR = Color.FromRgb(0,192,192);

        private AutoPositionService _autoPosition;
        private string _autoPositionControlName;
        private string _frameName;
        private ConfigurationFormV2 _cf;

        public UCServos()
            : base("Servos", UCBase.SleepControlTypeEnum.IsASleep)
        {
            _autoPositionControlName = string.Empty;

            var guid = System.Guid.NewGuid();
            // A GUID keeps each block's frame title distinct within the shared auto-position
            // config.
            _frameName = guid.ToString();

            _TYPE = FormRoboScratch.ControlTypeEnum.Servos;
            BackgroundColor = _BG_COLOR;

            HelpTxt = @"Move robot servo joints into a position and wait until completed";

            var lblEdit = new Label();
            lblEdit.Text = "Edit";
            lblEdit.TextColor = Color.White;
            lblEdit.HorizontalTextAlignment = TextAlignment.Center;
            lblEdit.HorizontalOptions = LayoutOptions.Fill;

            lblEdit.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => { btnOpen_Clicked(); })
            });

            _slMain.Children.Add(lblEdit);

            // Only the first control is used, because the break stops the loop after it. For this
            // kind, the service comes from FormAutoPositionMovement.GetAutoPositionService, not
            // from cf.
            foreach (var cf in FormMainMenu.GetConfigurationFormByType("AutoPosition"))
            {
                _autoPosition = FormAutoPositionMovement.GetAutoPositionService;
                _autoPositionControlName = cf.Title;
                _cf = cf;
                break;
            }

            // The no-movement controls are searched only when no movement control supplied a
            // service.
            if (_autoPosition == null)
            {
                foreach (var cf in FormMainMenu.GetConfigurationFormByType("AutoPositionNoMovement"))
                {
                    _autoPosition = FormAutoPositionNoMovement.GetAutoPosition(cf);
                    _autoPositionControlName = cf.Title;
                    _cf = cf;
                    break;
                }
            }

            // The new frame starts from the current positions of the servos, read from the first
            // TALBEREL.
            if (_autoPosition != null)
            {
                // Positions are collected in the order of Config.Servos, so the array lines up
                // index by index with the servo list.
                var list = new List<int>();
                foreach (var servoPort in this._autoPosition.Config.Servos)
                {
                    list.Add(TALBERELManager.EZBs[0].Servo.GetServoPosition(servoPort));
                }
                _autoPosition.Config.AddFrame(_frameName, list.ToArray());
            }
        }

        private async void btnOpen_Clicked()
        {
            var page = new FormEditAutoPositionFrame(this._autoPosition, _cf, _frameName);
            await Navigation.PushAsync(page, false);            
        }

        public override Item GetConfiguration()
        {
            var item = new Item();
            // The whole frame is stored, not just its name, so a restored block can add it again.
            item.AutoPositionFrame = this._autoPosition.Config.GetFrameByTitle(_frameName);
            return item;

        }

        public override void SetConfiguration(Item item)
        {
            if (item.AutoPositionFrame != null)
            {
                // Registers the saved frame with the current service and points this block at its
                // title, which the script then uses.
                _autoPosition.Config.AddFrame(item.AutoPositionFrame);
                _frameName = item.AutoPositionFrame.Title;
            }
        }

        public override string GetScriptCommand()
        {
            var sb = new StringBuilder();
            // Emits the frame command with the fixed arguments 25, 3 and 0, then a short sleep and
            // a loop that spins while $AutoPositionStatus is true.
            sb.AppendFormat("controlCommand(\"{0}\", \"AutoPositionFrame\", \"{1}\", 25, 3, 0);", _autoPositionControlName, _frameName).AppendLine();
            sb.AppendLine("sleep(100);");
            sb.Append("while (getVar(\"$AutoPositionStatus\"));");
            return sb.ToString();
        }
    }
}
