/*
 * Builds a RoboScratch block that drives the robot forward or in reverse at a chosen speed for a
 * chosen time, then stops. When an AutoPosition configuration form exists, the block shows one
 * speed picker; otherwise it shows separate left and right speed pickers. A null _pickerRightSpeed
 * marks the single-speed layout in GetConfiguration, SetConfiguration and GetScriptCommand. A
 * duration picker follows, and the script sets the speed, starts moving, sleeps and then stops.
 */
using ARC.Forms.RoboScratch.Utility;
using ARC.Forms.UIHelpers;
using System;
using Xamarin.Forms;

namespace ARC.Forms.RoboScratch.UC
{
    public class UCMove : UCBase
    {
        public enum DirectionEnum
        {
            Forward,
            Reverse
        }

        public static readonly Color _BG_COLOR = Color.FromRgb(255, 128, 0);

        private UIPicker _pickerLeftSpeed;

        private UIPicker _pickerRightSpeed;

        private UIPicker _pickerTime;

        /// <summary>
        /// The member name is written into the script as the Movement call, so renaming a member
        /// changes the emitted command.
        /// </summary>
        public DirectionEnum Direction;

        public UCMove(DirectionEnum direction)
            : base(direction.ToString(), SleepControlTypeEnum.IsASleep)
        {
            Direction = direction;
            switch (direction)
            {
                case DirectionEnum.Forward:
                    _TYPE = FormRoboScratch.ControlTypeEnum.Forward;
                    break;
                case DirectionEnum.Reverse:
                    _TYPE = FormRoboScratch.ControlTypeEnum.Reverse;
                    break;
                // Reached only by an integer cast to DirectionEnum outside its two members.
                default:
                    throw new Exception(string.Format("Unknown direction for UCMove in roboscratch: {0}", direction));
            }

            this.BackgroundColor = _BG_COLOR;
            HelpTxt = string.Format("Moves robot {0}", Direction);

            if (FormMainMenu.DoesConfigurationFormTypeExist("AutoPosition"))
            {
                _pickerLeftSpeed = new UIPicker();

                // Speeds 1 to 254 sit at indexes 0 to 253, so index 99 selects speed 100.
                for (int i = 1; i < 255; i++)
                {
                    _pickerLeftSpeed.AddItem(i);
                }
                _pickerLeftSpeed.SelectedIndex = 99;

                var sl = new StackLayout();
                sl.Orientation = StackOrientation.Horizontal;
                sl.Children.Add(new Label() { Text = "Speed", TextColor = Color.Black, VerticalTextAlignment = TextAlignment.Center });
                sl.Children.Add(_pickerLeftSpeed);

                _slMain.Children.Add(sl);
            }
            else
            {
                _pickerLeftSpeed = new UIPicker();
                _pickerRightSpeed = new UIPicker();

                for (int i = 1; i < 255; i++)
                {
                    _pickerLeftSpeed.AddItem(i);
                    _pickerRightSpeed.AddItem(i);
                }
                _pickerLeftSpeed.SelectedIndex = 99;
                _pickerRightSpeed.SelectedIndex = 99;

                var sl = new StackLayout();
                sl.Orientation = StackOrientation.Horizontal;
                sl.Children.Add(new Label() { Text = "Left Speed", TextColor = Color.Black, VerticalTextAlignment = TextAlignment.Center });
                sl.Children.Add(_pickerLeftSpeed);

                _slMain.Children.Add(sl);

                var sl1 = new StackLayout();
                sl1.Orientation = StackOrientation.Horizontal;
                sl1.Children.Add(new Label() { Text = "Right Speed", TextColor = Color.Black, VerticalTextAlignment = TextAlignment.Center });
                sl1.Children.Add(_pickerRightSpeed);

                _slMain.Children.Add(sl1);
            }

            _pickerTime = new UIPicker();

            // Half-second steps from 0.5 to 10 fill indexes 0 to 19, then whole seconds 11 to 60
            // follow. Decimal keeps the 0.5 steps exact, and index 2 is 1.5 Sec.
            for (decimal i = .5M; i <= 10M; i += .5M)
            {
                _pickerTime.AddItem(string.Format("{0} Sec", i), i);
            }
            for (decimal i = 11M; i <= 60M; i++)
            {
                _pickerTime.AddItem(string.Format("{0} Sec", i), i);
            }

            _pickerTime.SelectedIndex = 2;

            _slMain.Children.Add(_pickerTime);
        }

        public override Item GetConfiguration()
        {
            Item item = new Item();
            item.Dec1 = (decimal)_pickerTime.SelectedValue;
            item.Num2 = (int)_pickerLeftSpeed.SelectedValue;

            // Num3 stays unset in the single-speed layout.
            if (_pickerRightSpeed != null)
            {
                item.Num3 = (int)_pickerRightSpeed.SelectedValue;
            }

            return item;
        }

        public override void SetConfiguration(Item item)
        {
            // item.type must name Forward or Reverse exactly, or Enum.Parse throws; _TYPE and the
            // title label are left unchanged.
            Direction = (DirectionEnum)Enum.Parse(typeof(DirectionEnum), item.type);
            _pickerTime.SelectedValue = item.Dec1;
            _pickerLeftSpeed.SelectedValue = item.Num2;
            if (_pickerRightSpeed != null)
            {
                _pickerRightSpeed.SelectedValue = item.Num3;
            }
        }

        public override string GetScriptCommand()
        {
            StringBuilderV2 sb = new StringBuilderV2(false);

            if (_pickerRightSpeed != null)
            {
                sb.AppendFormatLine("Movement.setSpeed({0}, {1});", _pickerLeftSpeed.SelectedValue, _pickerRightSpeed.SelectedValue);
            }
            else
            {
                sb.AppendFormatLine("Movement.setSpeed({0});", _pickerLeftSpeed.SelectedValue);
            }
            sb.AppendFormatLine("Movement.{0}();", Direction);
            // Seconds become milliseconds, and the decimal product keeps its scale, so 1.5 Sec
            // prints as sleep(1500.0) and 11 Sec as sleep(11000).
            sb.AppendFormatLine("sleep({0});", (decimal)_pickerTime.SelectedValue * 1000);
            sb.AppendLine("Movement.stop();");
            return sb.ToString();
        }
    }
}
