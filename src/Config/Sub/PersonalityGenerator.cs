/*
 * Holds a list of scripts, a minimum and maximum of 10 and 60, a pause flag, and a flag that is
 * set to disable the generator while moving.
 */
using ARC.Config.Sub.Reusable;

namespace ARC.Config.Sub
{
    public class PersonalityGenerator
    {
        public bool Paused;

        /// <summary>
        /// Unlike the other script setters, a non-empty array replaces ScriptDefinition with a new
        /// array of the same length. Each entry is built as new ScriptDefinition(string.Empty,
        /// value[i]), so two strings give two definitions and any earlier ones are discarded. An
        /// empty array keeps the current list.
        /// </summary>
        public string[] PersonalityGeneratorScript { get { return new string[] { }; } set { if (value.Length > 0) { ScriptDefinition = new ScriptDefinition[value.Length]; for (int i = 0; i < value.Length; i++) { ScriptDefinition[i] = new ScriptDefinition(string.Empty, value[i]); } } } }

        public ScriptDefinition[] ScriptDefinition = new ScriptDefinition[] { };
        public int PersonalityGeneratorMin = 10;
        public int PersonalityGeneratorMax = 60;
        public bool PersonalityGeneratorDisableWhenMoving = true;
    }
}
