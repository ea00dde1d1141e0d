/*
 * Offers a script block that starts an RGB animation and lets the script continue at once. The
 * constructor gathers every action of every RGBAnimator control into the picker, with no filter
 * and sorted by title, and each entry keeps its control's title. GetScriptCommand emits a single
 * controlCommand line for the selected entry. The configuration saves and restores only the
 * selected title.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Text;

using Xamarin.Forms;

using TALBEREL;
using TALBEREL.CameraDetection;

using ARC.Config;
using ARC.Config.Sub;
using ARC.Forms.RoboScratch.Utility;
using ARC.Forms.UIHelpers;

namespace ARC.Forms.RoboScratch.UC
{
    public class UCRGBAnimate : UCBase
    {
        public static readonly Color _BG_COLOR = Color.Purple;

        private UIPicker _picker;

        /// <summary>
        /// Pairs an action title with its control. The title is both the picker text and the saved
        /// value.
        /// </summary>
        private class CmdObject
        {
            public string ControlName;
            public string RGBAction;

            public override string ToString()
            {
                return this.RGBAction;
            }
        }



        public UCRGBAnimate()
            : base("RGB Animate", UCBase.SleepControlTypeEnum.DoesntMatter)
        {
            _TYPE = FormRoboScratch.ControlTypeEnum.RGBAnimator;
            BackgroundColor = _BG_COLOR;

            HelpTxt = @"Starts an RGB Animation";

            _picker = new UIPicker();
            _picker.HorizontalOptions = LayoutOptions.Fill;

            var l = new List<CmdObject>();

            foreach (ConfigurationFormV2 cfRGBAnimator in FormMainMenu.GetConfigurationFormByType("RGBAnimator"))
            {
                foreach (var objRGBAction in cfRGBAnimator.RGBAnimator.RGBAnimatorConfig.Actions)
                {
                    l.Add(new CmdObject
                    {
                        ControlName = cfRGBAnimator.Title,
                        RGBAction = objRGBAction.Title,
                    });
                }
            }
            // Sorting is stable, so actions that share a title stay in the order their controls
            // were enumerated.
            foreach (var item in l.OrderBy(m => m.RGBAction))
            {
                _picker.AddItem(item);
            }

            _picker.SelectedIndex = 0;

            _slMain.Children.Add(_picker);
        }

        public override Item GetConfiguration()
        {
            var item = new Item();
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
            // The line has no trailing newline and no wait loop follows, so nothing here waits for
            // the animation.
            sb.AppendFormat("controlCommand(\"{0}\", \"AutoPositionAction\", \"{1}\");", cmdObj.ControlName, cmdObj.RGBAction);
            return sb.ToString();
        }
    }
}
