/*
 * Offers a script block that starts one auto-position action and then holds the script until it
 * ends. The constructor gathers the non-repeating actions of every AutoPosition and
 * AutoPositionNoMovement control into the picker, sorted by action title, and each entry remembers
 * which control owns it. GetScriptCommand turns the selected entry into a controlCommand call,
 * then a short sleep and a loop that polls $AutoPositionStatus. The configuration methods save and
 * restore only the selected title.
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

namespace ARC.Forms.RoboScratch.UC
{
    public class UCActionWaitUntilComplete : UCBase
    {
        public static readonly Color _BG_COLOR = Color.FromRgb(255,192,255);

        private UIPicker _picker;

        /// <summary>
        /// Picker entry that pairs an action with the title of the control that runs it. ToString
        /// supplies the text the picker shows, and that text is also what GetConfiguration saves.
        /// </summary>
        private class CmdObject
        {
            public string ControlName;
            public string AutoPositionAction;

            public override string ToString()
            {
                return this.AutoPositionAction;
            }
        }

        public UCActionWaitUntilComplete()
            : base("Action (Wait)", UCBase.SleepControlTypeEnum.IsASleep)
        {
            _TYPE = FormRoboScratch.ControlTypeEnum.ActionWaitUntilComplete;
            BackgroundColor = _BG_COLOR;

            HelpTxt = @"Starts an action and waits for it to finish";

            _picker = new UIPicker();
            _picker.HorizontalOptions = LayoutOptions.Fill;


            var list = new List<CmdObject>();
            foreach (var cfAutoPstn in FormMainMenu.GetConfigurationFormByType("AutoPosition"))
            {
                foreach (var objAction in cfAutoPstn.AutoPositioner.AutoPositionConfig.Actions)
                {
                    // Actions marked as repeating are left out of the list.
                    if (objAction.Repeats == false)
                    {

                        list.Add(new CmdObject
                        {
                            ControlName = cfAutoPstn.Title,
                            AutoPositionAction = objAction.Title,
                        });
                    }
                }
            }
            foreach (var cfAutoPstn in FormMainMenu.GetConfigurationFormByType("AutoPositionNoMovement"))
            {
                foreach (var objAction in cfAutoPstn.AutoPositioner.AutoPositionConfig.Actions)
                {
                    if (objAction.Repeats == false)
                    {
                        list.Add(new CmdObject
                        {
                            ControlName = cfAutoPstn.Title,
                            AutoPositionAction = objAction.Title,
                        });
                    }
                }
            }

            // OrderBy is stable, so actions with the same title keep the order they were gathered
            // in: AutoPosition controls first, then the no-movement ones.
            foreach (var item in list.OrderBy(m => m.AutoPositionAction))
            {
                _picker.AddItem(item);
            }
            
            _picker.SelectedIndex = 0;

            _slMain.Children.Add(_picker);
        }

        public override Item GetConfiguration()
        {
            var item = new Item();
            // Only the action title is stored, not the control that owns it, so restoring depends
            // on finding an entry with that text.
            item.Str1 = _picker.SelectedText;
            return item;

        }

        public override void SetConfiguration(Item item)
        {
            _picker.SelectedText = item.Str1;
        }

        public override string GetScriptCommand()
        {
            var cmdObj = (CmdObject)_picker.SelectedValue;

            var sb = new StringBuilder();
            // For control "Arm" and action "Wave" this emits controlCommand("Arm",
            // "AutoPositionAction", "Wave"); and then the sleep and a loop that spins while
            // $AutoPositionStatus reads true.
            sb.AppendFormat("controlCommand(\"{0}\", \"AutoPositionAction\", \"{1}\");", cmdObj.ControlName, cmdObj.AutoPositionAction).AppendLine();
            sb.AppendLine("sleep(100);");
            sb.AppendLine("while (getVar(\"$AutoPositionStatus\"));");
            return sb.ToString();
        }
    }
}
