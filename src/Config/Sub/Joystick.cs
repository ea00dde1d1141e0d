/*
 * Configures a joystick. It holds servo lists for three X/Y stick pairs, flags for movement
 * control and inversion, variable names, and button scripts in the ScriptsDown and ScriptsUp
 * arrays. Four string-array properties write text into those arrays by position, setting either
 * EZScript or BlocklyXML. They always read back as an empty array, so the ScriptDefinition arrays
 * are where the scripts are kept.
 */
using ARC.Config.Sub.Reusable;
using System;
using System.Linq;

namespace ARC.Config.Sub
{
    public class Joystick
    {
        public int TALBERELIndex;

        /// <summary>
        /// Copies value[i] into ScriptsDown[i] for every i below the shorter of the two lengths.
        /// For example, three strings change slots 0 to 2 and leave the rest alone, and strings
        /// past ScriptsDown.Length are dropped. An empty array changes nothing. The XML and Up
        /// setters follow the same rule on their own field.
        /// </summary>
        public string[] JoystickScriptsDown { get { return new string[] { }; } set { if (value.Length > 0) { for (int i = 0; i < Math.Min(ScriptsDown.Length, value.Length); i++) { ScriptsDown[i].EZScript = value[i]; } } } }
        public string[] JoystickScriptsDownXML { get { return new string[] { }; } set { if (value.Length > 0) { for (int i = 0; i < Math.Min(ScriptsDown.Length, value.Length); i++) { ScriptsDown[i].BlocklyXML = value[i]; } } } }

        public string[] JoystickScriptsUp { get { return new string[] { }; } set { if (value.Length > 0) { for (int i = 0; i < Math.Min(ScriptsUp.Length, value.Length); i++) { ScriptsUp[i].EZScript = value[i]; } } } }
        public string[] JoystickScriptsUpXML { get { return new string[] { }; } set { if (value.Length > 0) { for (int i = 0; i < Math.Min(ScriptsUp.Length, value.Length); i++) { ScriptsUp[i].BlocklyXML = value[i]; } } } }

        /// <summary>
        /// Each axis starts with an array holding one default ServoDescriptor.
        /// </summary>
        public ServoDescriptor[] JoystickX1 = new ServoDescriptor[] { new ServoDescriptor() };
        public ServoDescriptor[] JoystickY1 = new ServoDescriptor[] { new ServoDescriptor() };
        public ServoDescriptor[] JoystickX2 = new ServoDescriptor[] { new ServoDescriptor() };
        public ServoDescriptor[] JoystickY2 = new ServoDescriptor[] { new ServoDescriptor() };
        public ServoDescriptor[] JoystickX3 = new ServoDescriptor[] { new ServoDescriptor() };
        public ServoDescriptor[] JoystickY3 = new ServoDescriptor[] { new ServoDescriptor() };

        /// <summary>
        /// Stick 1 drives movement by default and stick 2 does not.
        /// </summary>
        public bool Joystick1MovementControl = true;
        public bool Joystick2MovementControl = false;

        public string VariableX1 = "$JoystickX1";
        public string VariableY1 = "$JoystickY1";
        public string VariableX2 = "$JoystickX2";
        public string VariableY2 = "$JoystickY2";
        public string VariableX3 = "$JoystickX3";
        public string VariableY3 = "$JoystickY3";

        public bool SetVariables = false;

        /// <summary>
        /// Both arrays are created here and none of the setters above ever resizes them, so their
        /// length caps how many scripts those setters can load.
        /// </summary>
        public ScriptDefinition[] ScriptsDown = new ScriptDefinition[] { new ScriptDefinition(),new ScriptDefinition(),new ScriptDefinition(),new ScriptDefinition(),new ScriptDefinition(),new ScriptDefinition(),new ScriptDefinition(),new ScriptDefinition(),new ScriptDefinition(),new ScriptDefinition(),new ScriptDefinition(),new ScriptDefinition(),new ScriptDefinition(),new ScriptDefinition(),new ScriptDefinition(),new ScriptDefinition(),new ScriptDefinition() };
        public ScriptDefinition[] ScriptsUp = new ScriptDefinition[] { new ScriptDefinition(), new ScriptDefinition(), new ScriptDefinition(), new ScriptDefinition(), new ScriptDefinition(), new ScriptDefinition(), new ScriptDefinition(), new ScriptDefinition(), new ScriptDefinition(), new ScriptDefinition(), new ScriptDefinition(), new ScriptDefinition(), new ScriptDefinition(), new ScriptDefinition(), new ScriptDefinition(), new ScriptDefinition(), new ScriptDefinition() };

        public bool Joystick1MovementControlSpeed = true;
        /// <summary>
        /// The movement sensitivity is a decimal with a default of 0.25.
        /// </summary>
        public decimal JoystickMovementSensitivity = 0.25M;

        /// <summary>
        /// The invert flags for every axis start off.
        /// </summary>
        public bool JoystickInvertX1 = false;
        public bool JoystickInvertY1 = false;

        public bool JoystickInvertX2 = false;
        public bool JoystickInvertY2 = false;

        public bool JoystickInvertX3 = false;
        public bool JoystickInvertY3 = false;
    }
}
