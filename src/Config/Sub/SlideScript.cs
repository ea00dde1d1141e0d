/*
 * Holds the settings for a value named by Variable ($SlideValue by default) that runs from Min 0
 * to Max 100. It keeps one script definition for change or release and one for a button labelled
 * ButtonName.
 */
using System;

namespace ARC.Config.Sub
{
    [Serializable]
    public class SlideScript
    {
        public int Min = 0;
        public int Max = 100;
        public string Variable = "$SlideValue";

        public ARC.Config.Sub.Reusable.ScriptDefinition OnChangeReleaseScript = new ARC.Config.Sub.Reusable.ScriptDefinition();

        public ARC.Config.Sub.Reusable.ScriptDefinition OnButtonScript = new ARC.Config.Sub.Reusable.ScriptDefinition();
        public string ButtonName = "Press Me";
    }
}
