using System;
using ARC.Config.Sub;

namespace ARC.Config
{
    /// <summary>
    /// Every panel on the desktop is saved as one instance of this class, so one type carries the
    /// fields for every kind of panel.
    /// </summary>
    [Serializable]
    public class ConfigurationFormV2 
    {
        /// <summary>
        /// String constants are used instead of an enum, so FormType is written to XML as this
        /// text. Changing a constant's value means saved forms still carrying the old text will no
        /// longer match it.
        /// </summary>
        public class FormTypeEnum
        {
            public const string Unknown = "Unknown";
            public const string Servo_Vertical = "Servo_Vertical";
            public const string Servo_Horizontal = "Servo_Horizontal";
            public const string Servo_Modified = "Servo_Modified";
            public const string ModifiedServoMovementPanel = "ModifiedServoMovementPanel";
            public const string Connection = "Connection";
            public const string Connections = "Connections";
            public const string Debug = "Debug";
            public const string SetDigital = "SetDigital";
            public const string ReadDigital = "ReadDigital";
            public const string ReadADC = "ReadADC";
            public const string SharpRadarScan = "SharpRadarScan";
            public const string Script = "Script";
            public const string ScriptManager = "ScriptManager";
            public const string ADCMeter = "ADCMeter";
            public const string ADCGraph = "ADCGraph";
            public const string UserFunctions = "UserFunctions";
            public const string SensorStreamServer = "SensorStreamServer";
            public const string Ping = "Ping";
            public const string PingRadar = "PingRadar";
            public const string SharpCollision = "SharpCollision";
            public const string PingCollision = "PingCollision";
            public const string Notes = "Notes";
            public const string BoardImage = "BoardImage";
            public const string HBridgeMovementPanel = "HBridgeMovementPanel";
            public const string HBridge = "HBridge";
            public const string HBridgePWMMovementPanel = "HBridgePWMMovementPanel";
            public const string HBridgePWM = "HBridgePWM";
            public const string Tone = "Tone";
            public const string CameraDevice = "CameraDevice";
            public const string VoiceRecognition = "VoiceRecognition";
            public const string Joystick = "Joystick";
            public const string BlinkM = "BlinkM";
            public const string Soundboard = "Soundboard";
            public const string Soundboardv4 = "Soundboardv4";
            public const string MP3Trigger = "MP3Trigger";
            public const string SpeechSynthesis = "SpeechSynthesis";
            public const string PersonalityGenerator = "PersonalityGenerator";
            public const string MovementScript = "MovementScript";
            public const string HTTPServer = "HTTPServer";
            public const string HTTPCustomServer = "HTTPCustomServer";
            public const string FloorMap = "FloorMap";
            public const string SoundScript = "SoundScript";
            public const string SoundServo = "SoundServo";
            public const string Soundv4Servo = "Soundv4Servo";
            public const string SoundServoSpeaker = "SoundServoSpeaker";
            public const string SoundMovement = "SoundMovement";
            public const string ScriptConsole = "ScriptConsole";
            public const string Benchmark = "Benchmark";
            public const string DesktopSize = "DesktopSize";
            public const string ServoAutoRelease = "ServoAutoRelease";
            public const string SureDualAxisCompass = "SureDualAxisCompass";
            public const string BV4615 = "BV4615";
            public const string FingerPad = "FingerPad";
            public const string MovementPad = "MovementPad";
            public const string Recorder = "Recorder";
            public const string WiiRemote = "WiiRemote";
            public const string MMA7455 = "MMA7455";
            public const string MPU6050 = "MPU6050";
            public const string HMC5883 = "HMC5883";
            public const string MPU9150 = "MPU9150";
            public const string ThreeInOne = "ThreeInOne";
            public const string SpeechSettings = "SpeechSettings";
            public const string Configuration = "Configuration";
            public const string RelativeServo = "RelativeServo";
            public const string TCPClients = "TCPClients";
            public const string ARDroneMovementPanel = "ARDroneMovementPanel";
            public const string PWM = "PWM";
            public const string TouchMap = "TouchMap";
            public const string Vuzix = "Vuzix";
            public const string MyRobots = "MyRobots";
            public const string AutoPosition = "AutoPosition";
            public const string AutoPositionNoMovement = "AutoPositionNoMovement";
            public const string ServoSpeed = "ServoSpeed";
            public const string DroneCollision = "DroneCollision";
            public const string TwitterRecognition = "TwitterRecognition";
            public const string GPS = "GPS";
            public const string EZ430 = "EZ430";
            public const string CameraSnapshot = "CameraSnapshot";
            public const string VariableWatch = "VariableWatch";
            public const string KeyControl = "KeyControl";
            public const string CustomMovementPanel = "CustomMovementPanel";
            public const string VirtualRobot = "VirtualRobot";
            public const string BuildInstructions = "BuildInstructions";
            public const string Avatar = "Avatar";
            public const string RemoteServer = "RemoteServer";
            public const string SlideScript = "SlideScript";
            public const string CSharpScript = "CSharpScript";
            public const string VBScript = "VBScript";
            public const string QRCodeEncoder = "QRCodeEncoder";
            public const string ServoSummary = "ServoSummary";
            public const string Terminal = "Terminal";
            public const string PandoraBots = "PandoraBots";
            public const string ValraTia = "ValraTia";
            public const string PortSummary = "PortSummary";
            public const string VideoPlayer = "VideoPlayer";
            public const string SketchPad = "SketchPad";
            public const string Mic = "Mic";
            public const string InterfaceBuilder = "InterfaceBuilder";
            public const string TALBERELInfo = "TALBERELInfo";
            public const string ScriptMonitor = "ScriptMonitor";
            public const string RGBAnimator = "RGBAnimator";
            public const string MIPMovementPanel = "MIPMovementPanel";
            public const string TerminalTALBEREL = "TerminalTALBEREL";
            public const string CustomGraph = "CustomGraph";
            public const string DiagnosticReport = "DiagnosticReport";
            public const string SpheroMovementPanel = "SpheroMovementPanel";
            public const string HT16K33Animator = "HT16K33Animator";
            public const string Nest = "Nest";
            public const string FileManager = "FileManager";
            public const string ComManager = "ComManager";
            public const string LidarLite = "LidarLite";
            public const string SSC32 = "SSC32";
            public const string TalkServo = "TalkServo";
            public const string PluginV1 = "PluginV1";
            public const string InvertedPendulum = "InvertedPendulum";
            public const string RGB8x8Animator = "RGB8x8Animator";
            public const string NeopixelController = "NeopixelController";
            public const string CognitiveVision = "CognitiveVision";
            public const string CognitiveEmotion = "CognitiveEmotion";
            public const string CognitiveFace = "CognitiveFace";
            public const string BingSpeechRecognition = "BingSpeechRecognition";
            public const string CognitiveSentiment = "CognitiveSentiment";
        }

        /// <summary>
        /// Each meter and graph panel stores this value as its display colour.
        /// </summary>
        [Flags]
        public enum MeterColorEnum
        {
            Red,
            Green,
            Blue
        }

        /// <summary>
        /// Position and size of the panel in pixels, written back when the panel is restored.
        /// </summary>
        public int TopLocation;

        public int LeftLocation;

        public int Width;

        public int Height;

        /// <summary> Used to return the forms VIEW to the same remembered desktop position </summary>
        public int Desktop = 0;

        /// <summary> Determines the type of form that this is. Helps when casting the form to the proper type </summary>
        public string FormType = FormTypeEnum.Unknown;

        /// <summary> Each custom form will have a title </summary>
        public string Title = string.Empty;

        /// <summary> Forms GUID so we can determine if we did temporarly copy this form to be loaded </summary>
        public string GUID = Guid.NewGuid().ToString();

        /// <summary> ADC Graph Configuration </summary>
        public ADCGraph ADCGraph;

        /// <summary> ADC Meter Configuration </summary>
        public ADCMeter ADCMeter;

        /// <summary> ADC Read Configuration </summary>
        public ADCRead ADCRead;

        /// <summary>
        /// The sub-configuration fields default to null. XmlSerializer leaves null fields out when
        /// writing, so a saved form carries only the sections that were assigned.
        /// </summary>
        public AutoPositioner AutoPositioner;

        /// <summary> BlinkM Configuration </summary>
        public BlinkM BlinkM;

        /// <summary> Movement Configuraiton </summary>
        public BV4113MovementPanel BV4113MovementPanel;

        /// <summary> BV4615 Configuraiton </summary>
        public BV4615 BV4615;
        
        /// <summary> Camera Configuration </summary>
        public CameraDevice CameraDevice;

        /// <summary> Camera Snapshot Configuration </summary>
        public CameraSnapshot CameraSnapshot;

        /// <summary> Connection Configuration </summary>
        public Connection Connection;

        /// <summary>
        /// Null unless this form is a custom movement panel.
        /// </summary>
        public CustomMovementPanel CustomMovementPanel;

        /// <summary> Debug Configuration </summary>
        public Debug Debug;

        /// <summary> Desktop Size Configuration </summary>
        public DesktopSize DesktopSize;

        /// <summary> EZ430 Configuration </summary>
        public EZ430 EZ430;

        /// <summary>
        /// Null unless this form holds a floor map.
        /// </summary>
        public FloorMap FloorMap;

        /// <summary> GPS Configuration </summary>
        public GPS GPS;

        /// <summary> Movement Configuraiton </summary>
        public HBridgeMovementPanel HBridgeMovementPanel;

        /// <summary> Movement Configuraiton </summary>
        public HBridgePWMMovementPanel HBridgePWMMovementPanel;

        /// <summary> Server Configuration </summary>
        public HTTPServerManager HTTPServerManager;

        /// <summary> Custom Server Configuration </summary>
        public HTTPCustomServerManager HTTPCustomServerManager;

        /// <summary> Joystick Configuration </summary>
        public Joystick Joystick;

        /// <summary> Key Control </summary>
        public KeyControl KeyControl;

        /// <summary> MMA7455 Configuration </summary>
        public MMA7455 MMA7455;

        /// <summary> MPU6050 Configuration </summary>
        public MPU6050 MPU6050;

        /// <summary> LidarLite Configuration </summary>
        public LidarLite LidarLite;

        /// <summary> HMC5883 Configuration </summary>
        public HMC5883 HMC5883;

        /// <summary> MPU9150 Configuration </summary> 
        public MPU9150 MPU9150;

        /// <summary> 3in1 Configuration </summary>
        public ThreeInOne ThreeInOne;

        /// <summary>
        /// Null unless a modified servo panel assigned it.
        /// </summary>
        public ModifiedServo ModifiedServo;

        /// <summary>
        /// Null unless a modified servo movement panel assigned it.
        /// </summary>
        public ModifiedServoMovementPanel ModifiedServoMovementPanel;

        /// <summary> Movement Script Configuraiton </summary>
        public MovementScript MovementScript;

        /// <summary> Movement PAD </summary>
        public MovementPad MovementPad;

        /// <summary> MP3 Trigger Configuration </summary>
        public MP3Trigger MP3Trigger;

        /// <summary> Notes Configuration </summary>
        public Notes Notes;

        /// <summary> Personality Generator Configuration </summary>
        public PersonalityGenerator PersonalityGenerator;

        /// <summary> Ping Configuration </summary>
        public Ping Ping;

        /// <summary> Ping Collision Configuration </summary>
        public PingCollision PingCollision;

        /// <summary> Ping Radar Scan Configuration </summary>
        public PingRadarScan PingRadarScan;

        /// <summary> PWM Configuration </summary>
        public PWM PWM;

        /// <summary> Read Digital Configuration </summary>
        public ReadDigital ReadDigital;

        /// <summary> Camera Recording Configuration </summary>
        public Recorder Recorder;

        /// <summary> Script Configuration </summary>
        public Script Script;

        /// <summary> Script Console Configuration </summary>
        public ScriptConsole ScriptConsole;

        /// <summary> Script Manager Configuration </summary>
        public ScriptManager ScriptManager;

        /// <summary> Servo Auto Release Configuration</summary>
        public ServoAutoRelease ServoAutoRelease;

        /// <summary> Servo Slide Configuration</summary>
        public ServoSlide ServoSlide;

        /// <summary> Servo Pad Configuration</summary>
        public ServoPad ServoPad;

        /// <summary> Relative Servo Configuration </summary>
        public ServoRelative ServoRelative;

        /// <summary> Servo Speed Configuration </summary>
        public ServoSpeed ServoSpeed;

        /// <summary> Set Digital Configuration </summary>
        public SetDigital SetDigital;

        /// <summary> Sharp Collision </summary>
        public SharpCollision SharpCollision;

        /// <summary> Radar Scan Configuration </summary>
        public SharpRadarScan SharpRadarScan;

        /// <summary> Soundboard Configuration </summary>
        public SoundBoard SoundBoard;

        /// <summary> Soundboardv4 Configuration </summary>
        public SoundBoardv4 SoundBoardv4;

        /// <summary> Sound Movement Configuration </summary>
        public SoundMovement SoundMovement;

        /// <summary> Sound Servo Configuration </summary>
        public SoundServo SoundServo;

        /// <summary> Sound Servo Configuration </summary>
        public Soundv4Servo Soundv4Servo;

        /// <summary> Speech Configuration </summary>
        public SpeechRecognition SpeechRecognition;

        /// <summary> Speech Synthesis Configuration </summary>
        public SpeechSynthesis SpeechSynthesis;

        /// <summary> Compass Configuration </summary>
        public SureDualAxisCompass SureDualAxisCompass;

        /// <summary> TCP Client Configuration </summary>
        public TCPClient TCPClient;

        /// <summary> Tone Configuration </summary>
        public Tone Tone;

        /// <summary>
        /// Null unless a touch map panel assigned it.
        /// </summary>
        public TouchMap TouchMap;

        /// <summary> Twitter Configuration </summary>
        public TwitterRecognition TwitterRecognition;

        /// <summary> Variable Watch Configuration </summary>
        public VariableWatch VariableWatch;

        /// <summary> Virtual Reality Configuration</summary>
        public Vuzix Vuzix;

        /// <summary> Wii Remote Configuration </summary>
        public WiiRemote WiiRemote;

        /// <summary>
        /// The field name ScriptSlide, not the type name, becomes the XML element name, so renaming
        /// it stops saved values from loading.
        /// </summary>
        public SlideScript ScriptSlide;

        /// <summary> Servo Summary Form Configuration </summary>
        public ServoSummary ServoSummary;

        /// <summary> Terminal Configuration </summary>
        public Terminal Terminal;

        /// <summary> Pandora Bots configuration </summary>
        public PandoraBots PandoraBots;

        /// <summary> Sensor Stream Server Configuration </summary>
        public SensorStreamServer SensorStreamServer;

        /// <summary> Mic Configuration </summary>
        public Mic Mic;

        /// <summary> Interface Builder Configuration </summary>
        public InterfaceBuilderCfg InterfaceBuilderCfg;

        /// <summary> RGB Animator Configuration </summary>
        public RGBAnimator RGBAnimator;

        /// <summary> HT16K33 Animator Configuration </summary>
        public HT16K33Animator HT16K33Animator;

        /// <summary> Bar Graph Configuration </summary>
        public CustomGraph CustomGraph;

        /// <summary> SSC32 Configuration </summary>
        public SSC32 SSC32;

        /// <summary> TalkServo Update Configuration </summary>
        public TalkServo TalkServo;

        /// <summary> Connections Configuration - TALBEREL, SSC32, ArduinoConfiguration </summary>
        public Connections Connections;

        /// <summary> RGB8x8Animator Configuration </summary>
        public RGB8x8Animator RGB8x8Animator;

        /// <summary> NeoPixelController Configuration </summary>
        public NeoPixelController8 NeoPixelController8;

        /// <summary> HBridge V2 Configuration </summary>
        public HBridge HBridge;

        /// <summary> HBridge PWM V2 Configuration </summary>
        public HBridgePWM HBridgePWM;

        /// <summary> Printable Method </summary>
        public override string ToString()
        {
            // For example, a title of "Front" with a FormType of "Ping" prints "Front (Ping)".
            return $"{Title} ({FormType})";
        }
    }
}
