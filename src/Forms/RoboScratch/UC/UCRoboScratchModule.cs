/*
 * Script step that runs another script control by name and waits for it to finish. The
 * constructor's title is kept in _name, which round-trips through Item.Str1, so a loaded workspace
 * calls the same control.
 */
using ARC.Forms.RoboScratch.Utility;
using System.Text;
using Xamarin.Forms;

namespace ARC.Forms.RoboScratch.UC
{
    public class UCRoboScratchModule : UCBase
    {
        public readonly static Color _BG_COLOR = Color.FromRgb(0, 128, 128);

        public string _name;

        public UCRoboScratchModule(string title) : base(title, SleepControlTypeEnum.IsASleep)
        {
            _name = title;

            _TYPE = FormRoboScratch.ControlTypeEnum.RoboScratchModule;

            BackgroundColor = _BG_COLOR;
            HelpTxt = "EZ-Script Module";
        }

        public override Item GetConfiguration()
        {
            var item = new Item();
            item.Str1 = _name;
            return item;
        }

        public override void SetConfiguration(Item item)
        {
            _name = item.Str1;
        }

        public override string GetScriptCommand()
        {
            var sb = new StringBuilder();
            // Emits a single line; for example, the title Dance gives controlCommand("Dance",
            // "ScriptStartWait");.
            sb.AppendFormat("controlCommand(\"{0}\", \"ScriptStartWait\");", _name);  sb.AppendLine();
            return sb.ToString();
        }
    }
}
