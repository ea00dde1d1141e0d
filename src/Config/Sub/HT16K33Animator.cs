/*
 * Settings for an HT16K33 animator: an index, the animator config object, variable names for the
 * current action and the running status, a start script, an end script, and an I2C address.
 */
using ARC.Config.Sub.Reusable;
using TALBEREL.Classes;
using System;

namespace ARC.Config.Sub
{
    [Serializable]
    public class HT16K33Animator
    {
        public int TALBERELIndex;
        public HT16K33AnimatorConfig HT16K33AnimatorConfig = new TALBEREL.Classes.HT16K33AnimatorConfig();
        public string VariableAction = "$HT16K33AnimatorAction";
        public string VariableIsRunning = "$HT16K33AnimatorStatus";
        public ScriptDefinition ScriptStart = new ScriptDefinition();
        public ScriptDefinition ScriptEnd = new ScriptDefinition();
        /// <summary>
        /// The address is kept as hexadecimal text ("0x70"), not as a number.
        /// </summary>
        public string I2CAddress = "0x70";
    }
}
