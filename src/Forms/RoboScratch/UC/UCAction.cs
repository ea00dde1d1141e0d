/*
 * Builds a RoboScratch block that starts an auto-position action on another control and can stop
 * it after a chosen time. The constructor fills an action picker with every deletable action from
 * all AutoPosition and AutoPositionNoMovement configuration forms, sorted by action name, and adds
 * a duration picker after it. GetConfiguration and SetConfiguration carry both selections through
 * an Item, and GetScriptCommand turns them into script text.
 */
using ARC.Config;
using ARC.Forms.RoboScratch.Utility;
using ARC.Forms.UIHelpers;
using System;
using System.Linq;
using Xamarin.Forms;

namespace ARC.Forms.RoboScratch.UC
{
    public class UCAction : UCBase
    {
        public static readonly Color _BG_COLOR = Color.Red;

        /// <summary>
        /// Pairs an action title with the title of the form that owns it; ToString returns only the
        /// action title, so the owning form is not part of that text.
        /// </summary>
        private class CmdObject
        {
            public string ControlName;
            public string AutoPositionAction;

            public override string ToString()
            {
                return AutoPositionAction;
            }
        }

        private UIPicker _pickerAction;
        private UIPicker _pickerTime;

        public UCAction() : base("Action", SleepControlTypeEnum.IsASleep)
        {
            _TYPE = FormRoboScratch.ControlTypeEnum.Action;
            this.BackgroundColor = _BG_COLOR;
            HelpTxt = "Starts an action in the background";

            _pickerAction = new UIPicker();
            _pickerAction.HorizontalOptions = LayoutOptions.Fill;

            var cmdList = new System.Collections.Generic.List<CmdObject>();

            foreach (var form in FormMainMenu.GetConfigurationFormByType("AutoPosition"))
            {
                foreach (var action in form.AutoPositioner.AutoPositionConfig.Actions)
                {
                    // Only actions marked Deletable are offered; all others are skipped.
                    if (action.Deletable)
                    {
                        cmdList.Add(new CmdObject() { ControlName = form.Title, AutoPositionAction = action.Title });
                    }
                }
            }
            foreach (var form in FormMainMenu.GetConfigurationFormByType("AutoPositionNoMovement"))
            {
                foreach (var action in form.AutoPositioner.AutoPositionConfig.Actions)
                {
                    if (action.Deletable)
                    {
                        cmdList.Add(new CmdObject() { ControlName = form.Title, AutoPositionAction = action.Title });
                    }
                }
            }
            
            foreach (var cmd in cmdList.OrderBy(m => m.AutoPositionAction))      // Sort by custom movement name to make the list prettier
            {
                _pickerAction.AddItem(cmd);
            }

            // After the sort, index 0 is the alphabetically first action name.
            _pickerAction.SelectedIndex = 0;

            _slMain.Children.Add(_pickerAction);

            _pickerTime = new UIPicker();
            // Index 0 is Forever with value -1, followed by 1 to 59 seconds at indexes 1 to 59, so
            // for every timed entry the index equals its seconds.
            _pickerTime.AddItem("Forever", -1);
            for (int i = 1; i < 60; i++)
            {
                _pickerTime.AddItem(string.Format("{0} Sec", i), i);
            }

            // Index 5 is the 5 Sec entry.
            _pickerTime.SelectedIndex = 5;

            _slMain.Children.Add(_pickerTime);
        }

        public override Item GetConfiguration()
        {
            Item item = new Item();
            item.Str1 = _pickerAction.SelectedText;
            // Num1 holds the chosen seconds, or -1 for Forever.
            item.Num1 = (int)_pickerTime.SelectedValue;

            return item;
        }

        public override void SetConfiguration(Item item)
        {
            // Restores the action by its displayed text, which is the action title alone.
            _pickerAction.SelectedText = item.Str1;
            _pickerTime.SelectedValue = item.Num1;
        }

        public override string GetScriptCommand()
        {
            CmdObject cmd = (CmdObject)_pickerAction.SelectedValue;
            StringBuilderV2 sb = new StringBuilderV2(false);

            sb.AppendFormatLine("controlCommand(\"{0}\", \"AutoPositionAction\", \"{1}\");", cmd.ControlName, cmd.AutoPositionAction);
            // Any index above 0 is a timed entry: 5 Sec gives sleep(5000), then AutoPositionStop
            // for the same control and Movement.stop(). Forever emits only the start command.
            if (_pickerTime.SelectedIndex > 0)
            {
                sb.AppendFormatLine("sleep({0});", ((int)_pickerTime.SelectedValue) * 1000);
                sb.AppendFormatLine("controlCommand(\"{0}\", \"AutoPositionStop\");", cmd.ControlName);
                sb.AppendFormatLine("Movement.stop();");
            }
            return sb.ToString();
        }
    }
}
