/*
 * Builds a RoboScratch pause block whose picker offers 1 to 59 seconds, each stored as
 * milliseconds; that same value is saved in Item.Num1 and written as the sleep argument.
 */
using ARC.Config.Sub;
using ARC.Forms.RoboScratch.Utility;
using ARC.Forms.UIHelpers;
using System;
using System.Text;
using Xamarin.Forms;

namespace ARC.Forms.RoboScratch.UC
{
    public class UCSleep : UCBase
    {
        public static readonly Color _BG_COLOR = Color.FromRgb(192, 0, 0);
        private UIPicker _picker;

        public UCSleep()
            : base("Sleep", SleepControlTypeEnum.IsASleep)
        {
            _TYPE = FormRoboScratch.ControlTypeEnum.Sleep;
            this.BackgroundColor = _BG_COLOR;
            HelpTxt = "Pauses for the specified number of seconds";

            _picker = new UIPicker();
            _picker.HorizontalOptions = LayoutOptions.Fill;

            for (int i = 1; i < 60; i++)
            {
                // Values are already in milliseconds, so 3 sec stores 3000 and GetScriptCommand
                // emits sleep(3000); with no further conversion.
                _picker.AddItem(string.Format("{0} sec", i), i * 1000);
            }

            // Index 0 is the 1 sec entry.
            _picker.SelectedIndex = 0;

            _slMain.Children.Add(_picker);
        }

        public override Item GetConfiguration()
        {
            Item item = new Item();
            item.Num1 = (int)_picker.SelectedValue;
            return item;
        }

        public override void SetConfiguration(Item item)
        {
            _picker.SelectedValue = item.Num1;
        }

        public override string GetScriptCommand()
        {
            int sleep = Convert.ToInt32(_picker.SelectedValue);
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("sleep({0});", sleep);
            return sb.ToString();
        }
    }
}
