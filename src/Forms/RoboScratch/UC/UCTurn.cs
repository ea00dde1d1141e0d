/*
 * Turn step for one direction, with speed and duration chosen in two pickers. The constructor maps
 * the direction to its control type, fills the pickers and adds them to the layout.
 * GetConfiguration and SetConfiguration move the picker values through Item.Dec1 and Item.Num2,
 * and GetScriptCommand turns them into set-speed, turn, sleep and stop lines.
 */
using System;
using ARC.Forms.UIHelpers;
using Xamarin.Forms;
using ARC.Forms.RoboScratch.Utility;

namespace ARC.Forms.RoboScratch.UC
{
    public class UCTurn : UCBase
    {
        public readonly static Color _BG_COLOR = Color.FromRgb(255, 128, 0);

        public enum DirectionEnum { Left, Right };
        public DirectionEnum Direction;

        UIPicker _pickerSpeed;
        UIPicker _pickerTime;

        public UCTurn(DirectionEnum direction) : base(direction.ToString(), SleepControlTypeEnum.IsASleep)
        {
            Direction = direction;
            // Only Left and Right are declared, so the default branch is reached only by a value
            // cast from outside the enum.
            switch (direction)
            {
                case DirectionEnum.Left:
                    _TYPE = FormRoboScratch.ControlTypeEnum.Left;
                    break;
                case DirectionEnum.Right:
                    _TYPE = FormRoboScratch.ControlTypeEnum.Right;
                    break;
                default:
                    throw new Exception(string.Format("Unknown direction for UCTurn in roboscratch: {0}", direction));
            }

            BackgroundColor = _BG_COLOR;
            HelpTxt = string.Format("Turns robot {0}", Direction.ToString());

            _pickerSpeed = new UIPicker();
            // Speeds run from 1 to 254, so index 99 selects 100.
            for (int i = 1; i < 255; i++)
                _pickerSpeed.AddItem(i);
            _pickerSpeed.SelectedIndex = 99;

            var slSpeed = new StackLayout();
            slSpeed.Orientation = StackOrientation.Horizontal;
            slSpeed.Children.Add(new Label { Text = "Speed", TextColor = Color.Black, VerticalTextAlignment = TextAlignment.Center });
            slSpeed.Children.Add(_pickerSpeed);
            _slMain.Children.Add(slSpeed);

            _pickerTime = new UIPicker();
            // Twenty half-second steps from 0.5 to 10, then whole seconds from 11 to 60, make 70
            // entries; index 0 selects 0.5 seconds.
            for (decimal i = (decimal).5; i <= 10; i += (decimal).5)
                _pickerTime.AddItem(string.Format("{0} Sec", i), i);

            for (decimal i = 11; i <= 60; i++)
                _pickerTime.AddItem(string.Format("{0} Sec", i), i);

            _pickerTime.SelectedIndex = 0;
            _slMain.Children.Add(_pickerTime);
        }

        public override Item GetConfiguration()
        {
            var item = new Item();
            item.Dec1 = (decimal)_pickerTime.SelectedValue;
            item.Num2 = (int)_pickerSpeed.SelectedValue;
            return item;
        }

        public override void SetConfiguration(Item item)
        {
            // item.type holds the control type name, Left or Right, which matches a DirectionEnum
            // name.
            Direction = (DirectionEnum)Enum.Parse(typeof(DirectionEnum), item.type);
            _pickerTime.SelectedValue = item.Dec1;
            _pickerSpeed.SelectedValue = item.Num2;
        }

        public override string GetScriptCommand()
        {
            var sb = new StringBuilderV2(false);
            sb.AppendFormatLine("Movement.setSpeed({0});", _pickerSpeed.SelectedValue);
            sb.AppendFormatLine("Movement.{0}();", Direction.ToString());
            // Seconds become milliseconds: 2.5 seconds sleeps for 2500. The stop line after the
            // sleep ends the turn.
            sb.AppendFormatLine("sleep({0});", (decimal)_pickerTime.SelectedValue * 1000);
            sb.AppendLine("Movement.stop();");
            return sb.ToString();
        }
    }
}
