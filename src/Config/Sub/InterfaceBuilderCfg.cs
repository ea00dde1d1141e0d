/*
 * Describes a screen built from controls. InterfaceBuilderCfg carries the background colour, the
 * background image and an array of InterfaceBuilderCfgObject, and each object is one control whose
 * type enum decides which of its many fields apply. Colours are stored as packed ARGB integers
 * taken from System.Drawing.Color. Script text arrives through string properties that only accept
 * writes and fill the two ScriptDefinition fields.
 */
using ARC.Config.Sub.Reusable;
using System;
using System.Drawing;

namespace ARC.Config.Sub
{
    [Serializable]
    public class InterfaceBuilderCfg
    {
        public InterfaceBuilderCfgObject[] InterfaceBuilderCfgObjects = new InterfaceBuilderCfgObject[] { };
        /// <summary>
        /// This is white as a packed ARGB int, and Color.FromArgb(int) turns it back into a colour.
        /// </summary>
        public int BGColor = Color.White.ToArgb();
        /// <summary>
        /// An empty array means there is no background image.
        /// </summary>
        public byte[] BGImage = new byte[] { };
    }
    [Serializable]
    public class InterfaceBuilderCfgObject
    {
        /// <summary>
        /// NA is the first member, so a new object's InterfaceBuilderCfgObjectType is NA until it
        /// is set.
        /// </summary>
        public enum InterfaceBuilderCfgObjectTypeEnum
        {
            NA,
            Button,
            Slider,
            Label,
            ConnectionStatus,
            ScriptLabel,
            Camera,
            ImageButton,
            Servo,
            ServoSlide,
            Checkbox,
            ServoPad,
            JoystickPad,
            Combobox,
            Back
        }
        public enum OrientiationEnum { Horizontal, Vertical }
        public InterfaceBuilderCfgObjectTypeEnum InterfaceBuilderCfgObjectType;
        public string Name = string.Empty;
        /// <summary>
        /// Each new object gets a fresh GUID string when it is constructed; an assigned value
        /// replaces it.
        /// </summary>
        public string GUID = Guid.NewGuid().ToString();
        public string Text = string.Empty;
        public int BGColor = Color.White.ToArgb();
        /// <summary>
        /// Uses the same opaque RGB (27, 117, 187) as BorderColor.
        /// </summary>
        public int FGColor = Color.FromArgb(27, 117, 187).ToArgb();
        public int BorderColor = Color.FromArgb(27, 117, 187).ToArgb();
        public int BorderRadius = 5;
        public int BorderWidth = 1;
        public int BGRunningColor = Color.Red.ToArgb();
        public int Width = 100;
        public int Height = 50;
        public int ButtonWidth = 50;
        public int ButtonHeight = 50;
        public int Left = 1;
        public int Top = 1;

        /// <summary>
        /// The range runs from MinValue (int default 0) to 100, and the default value is 50.
        /// </summary>
        public int MaxValue = 100;
        public int DefaultValue = 50;
        public int MinValue;

        public string VariableName = "$TrackBarValue";

        /// <summary>
        /// These four script properties always read as empty. Writing the exact empty string does
        /// nothing; any other value goes into EZScript or BlocklyXML of ScriptOnChangeDef or
        /// ScriptOnClickDef.
        /// </summary>
        public string ScriptOnChange { get { return string.Empty; } set { if (value != string.Empty) { ScriptOnChangeDef.EZScript = value; } } }
        public string ScriptOnChangeXML { get { return string.Empty; } set { if (value != string.Empty) { ScriptOnChangeDef.BlocklyXML = value; } } }
        public string ScriptOnClick { get { return string.Empty; } set { if (value != string.Empty) { ScriptOnClickDef.EZScript = value; } } }
        public string ScriptOnClickXML { get { return string.Empty; } set { if (value != string.Empty) { ScriptOnClickDef.BlocklyXML = value; } } }

        public ScriptDefinition ScriptOnChangeDef = new ScriptDefinition();
        public ScriptDefinition ScriptOnClickDef = new ScriptDefinition();

        public int FontSize = 12;

        public string CameraTitle = string.Empty;
        public int RefreshMS = 1000;
        public byte[] ImageStopped = new byte[] { };
        public byte[] ImageRunning = new byte[] { };

        public ServoDescriptor ServoPort2 = new ServoDescriptor();

        public int IncrementBy = 5;

        public OrientiationEnum Orientation;

        /// <summary>
        /// Unlike the other arrays here, these have no initializer and stay null until assigned.
        /// </summary>
        public ServoDescriptor[] ServoY;
        public ServoDescriptor[] ServoX;

        public decimal Sensitivity = 0.1M;
        /// <summary>
        /// The default speed cap is taken from MovementManager.MAX_SPEED.
        /// </summary>
        public int MaxSpeed = MovementManager.MAX_SPEED;

        public bool ResetWhenReleased = true;

        public bool SpeedControlEnabled = false;
        public bool DisableLeftRight = false;

        public string[] Keys = new string[] { };
    }
}
