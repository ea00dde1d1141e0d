/*
 * Names the text commands of the scripting layer as shared string values, so code that builds or
 * checks a command can refer to a field instead of repeating its text. The fields hold no state
 * and run no code beyond their one-time static initialisation, and no field depends on any other,
 * so their order carries no meaning. Most values repeat the field name exactly, but several
 * recorder and auto-position fields hold a shorter or different text. Any code that compares
 * against the literal text, not the field, depends on these exact values and on their letter case.
 */
namespace ARC.Scripting
{
    /// <summary>
    /// Every member is a static readonly string. Readonly rather than const means each value is
    /// read at run time, so it cannot appear as a switch case label or an attribute argument. Code
    /// that matches on it must use equality checks instead.
    /// </summary>
    public class ControlCommands
    {
        /// <summary>
        /// Many features follow an On/Off/Toggle or Enable/Disable/Toggle triple. Renaming one
        /// value of a triple breaks only that command, not its siblings.
        /// </summary>
        public static readonly string PauseOn = "PauseOn";
        public static readonly string PauseOff = "PauseOff";
        public static readonly string PauseToggle = "PauseToggle";
        public static readonly string Reset = "Reset";
        public static readonly string FullScreen = "FullScreen";
        public static readonly string RestoreScreen = "RestoreScreen";
        public static readonly string FullScreenToggle = "FullScreenToggle";
        /// <summary>
        /// PauseMS sits apart from the PauseOn/PauseOff/PauseToggle triple and has a value distinct
        /// from all three.
        /// </summary>
        public static readonly string PauseMS = "PauseMS";
        public static readonly string PhrasesShow = "PhrasesShow";
        public static readonly string PhrasesHide = "PhrasesHide";
        public static readonly string MyoRumble = "MyoRumble";
        /// <summary>
        /// The servo-track and relative servo-track groups each define Enable, Disable and Toggle
        /// with values identical to their field names.
        /// </summary>
        public static readonly string CameraServoTrackEnable = "CameraServoTrackEnable";
        public static readonly string CameraServoTrackDisable = "CameraServoTrackDisable";
        public static readonly string CameraServoTrackToggle = "CameraServoTrackToggle";
        public static readonly string CameraServoTrackRelativeEnable = "CameraServoTrackRelativeEnable";
        public static readonly string CameraServoTrackRelativeDisable = "CameraServoTrackRelativeDisable";
        public static readonly string CameraServoTrackRelativeToggle = "CameraServoTrackRelativeToggle";
        /// <summary>
        /// CameraUseTrackingScripts is declared between Disable and Toggle of the movement-track
        /// group. Its value shares no suffix with them, so it is a separate command rather than
        /// part of that triple.
        /// </summary>
        public static readonly string CameraMovementTrackEnable = "CameraMovementTrackEnable";
        public static readonly string CameraMovementTrackDisable = "CameraMovementTrackDisable";
        public static readonly string CameraUseTrackingScripts = "CameraUseTrackingScripts";
        public static readonly string CameraMovementTrackToggle = "CameraMovementTrackToggle";
        public static readonly string CameraTweet = "CameraTweet";
        public static readonly string CameraViewProcessed = "CameraViewProcessed";
        public static readonly string CameraViewRealtime = "CameraViewRealtime";
        public static readonly string CameraRecordToggle = "CameraRecordToggle";
        public static readonly string CameraRecordStart = "CameraRecordStart";
        public static readonly string CameraRecordStop = "CameraRecordStop";
        public static readonly string CameraRecordPauseOn = "CameraRecordPauseOn";
        public static readonly string CameraRecordPauseOff = "CameraRecordPauseOff";
        public static readonly string CameraRecordPauseToggle = "CameraRecordPauseToggle";
        public static readonly string CameraResetQRCode = "CameraResetQRCode";
        public static readonly string CameraStart = "CameraStart";
        public static readonly string CameraStop = "CameraStop";
        /// <summary>
        /// From here each tracking type has a bare name plus Enable and Disable forms. The bare
        /// name is its own distinct value, separate from either form.
        /// </summary>
        public static readonly string CameraDisableTracking = "CameraDisableTracking";
        public static readonly string CameraColorTracking = "CameraColorTracking";
        public static readonly string CameraColorTrackingEnable = "CameraColorTrackingEnable";
        public static readonly string CameraColorTrackingDisable = "CameraColorTrackingDisable";
        public static readonly string CameraQRCodeTracking = "CameraQRCodeTracking";
        public static readonly string CameraQRCodeTrackingEnable = "CameraQRCodeTrackingEnable";
        public static readonly string CameraQRCodeTrackingDisable = "CameraQRCodeTrackingDisable";
        public static readonly string CameraHaarTracking = "CameraHaarTracking";
        public static readonly string CameraHaarTrackingEnable = "CameraHaarTrackingEnable";
        public static readonly string CameraHaarTrackingDisable = "CameraHaarTrackingDisable";
        public static readonly string CameraMotionTracking = "CameraMotionTracking";
        public static readonly string CameraMotionTrackingEnable = "CameraMotionTrackingEnable";
        public static readonly string CameraMotionTrackingDisable = "CameraMotionTrackingDisable";
        public static readonly string CameraGlyphTracking = "CameraGlyphTracking";
        /// <summary>
        /// The value matches the field name letter for letter, including its spelling, so the text
        /// a script must use is "CameraClearLastGyph".
        /// </summary>
        public static readonly string CameraClearLastGyph = "CameraClearLastGyph";
        public static readonly string CameraGlyphTrackingEnable = "CameraGlyphTrackingEnable";
        public static readonly string CameraGlyphTrackingDisable = "CameraGlyphTrackingDisable";
        public static readonly string CameraObjectTracking = "CameraObjectTracking";
        public static readonly string CameraObjectTrackingEnable = "CameraObjectTrackingEnable";
        public static readonly string CameraObjectTrackingDisable = "CameraObjectTrackingDisable";
        /// <summary>
        /// Unlike its neighbours, this value differs from the field name: the field says
        /// CameraObjectTracking_SetObjectEnable but the text is "CameraObject_SetObjectEnable".
        /// </summary>
        public static readonly string CameraObjectTracking_SetObjectEnable = "CameraObject_SetObjectEnable";
        public static readonly string CameraFaceTracking = "CameraFaceTracking";
        public static readonly string CameraFaceTrackingEnable = "CameraFaceTrackingEnable";
        public static readonly string CameraFaceTrackingDisable = "CameraFaceTrackingDisable";
        public static readonly string CameraMultiColorTracking = "CameraMultiColorTracking";
        public static readonly string CameraMultiColorTrackingEnable = "CameraMultiColorTrackingEnable";
        public static readonly string CameraMultiColorTrackingDisable = "CameraMultiColorTrackingDisable";
        /// <summary>
        /// The multi-colour and YCbCr groups each add a _SetColorEnable value whose text equals the
        /// field name, underscore included.
        /// </summary>
        public static readonly string CameraMultiColor_SetColorEnable = "CameraMultiColor_SetColorEnable";
        public static readonly string CameraYCbCrColorTracking = "CameraYCbCrColorTracking";
        public static readonly string CameraYCbCrColorTrackingEnable = "CameraYCbCrColorTrackingEnable";
        public static readonly string CameraYCbCrColorTrackingDisable = "CameraYCbCrColorTrackingDisable";
        public static readonly string CameraYCbCrColor_SetColorEnable = "CameraYCbCrColor_SetColorEnable";
        public static readonly string CameraView = "CameraView";
        public static readonly string CameraSnapshot = "CameraSnapshot";
        public static readonly string CameraAutoTracking = "CameraAutoTracking";
        public static readonly string ScriptStart = "ScriptStart";
        public static readonly string ScriptStartWait = "ScriptStartWait";
        public static readonly string ScriptStop = "ScriptStop";
        public static readonly string ScriptStopAll = "ScriptStopAll";
        public static readonly string RunOnce = "RunOnce";
        public static readonly string Refresh = "Refresh";
        public static readonly string Track_Random = "Track_Random";
        public static readonly string Stop = "Stop";
        public static readonly string MicRepeat = "MicRepeat";
        /// <summary>
        /// These three recorder fields hold values that drop the "Recorder" prefix. For example,
        /// RecorderStop holds "RecordStop", which pairs textually with RecordStart on the next
        /// field rather than with the field's own name.
        /// </summary>
        public static readonly string RecorderPlayForward = "PlayForward";
        public static readonly string RecorderPlayReverse = "PlayReverse";
        public static readonly string RecorderStop = "RecordStop";
        public static readonly string RecordStart = "RecordStart";
        /// <summary>
        /// The three Wii rumble values share a prefix but are otherwise unrelated strings.
        /// </summary>
        public static readonly string WiiRumbleOn = "WiiRumbleOn";
        public static readonly string WiiRumbleOff = "WiiRumbleOff";
        public static readonly string WiiRumbleAlert = "WiiRumbleAlert";
        /// <summary>
        /// ConnectAll and DisconnectAll stand beside numbered forms with suffixes 0 through 4. The
        /// numbered forms are five separate strings, not one value with a parameter.
        /// </summary>
        public static readonly string ConnectAll = "ConnectAll";
        public static readonly string Connect0 = "Connect0";
        public static readonly string Connect1 = "Connect1";
        public static readonly string Connect2 = "Connect2";
        public static readonly string Connect3 = "Connect3";
        public static readonly string Connect4 = "Connect4";
        public static readonly string DisconnectAll = "DisconnectAll";
        public static readonly string Disconnect0 = "Disconnect0";
        public static readonly string Disconnect1 = "Disconnect1";
        public static readonly string Disconnect2 = "Disconnect2";
        public static readonly string Disconnect3 = "Disconnect3";
        public static readonly string Disconnect4 = "Disconnect4";
        /// <summary>
        /// StartServer and StopServer put the verb first, unlike the On/Off suffix pattern used
        /// elsewhere.
        /// </summary>
        public static readonly string StartServer = "StartServer";
        public static readonly string StopServer = "StopServer";
        public static readonly string AutoPositionAction = "AutoPositionAction";
        public static readonly string AutoPositionFrame = "AutoPositionFrame";
        public static readonly string AutoPositionStop = "AutoPositionStop";
        public static readonly string AutoPositionFrameJump = "AutoPositionFrameJump";
        /// <summary>
        /// These three auto-position values drop the "AutoPosition" prefix that their field names
        /// carry. For example, AutoPositionAddFrameToAction holds "AddFrameToAction".
        /// </summary>
        public static readonly string AutoPositionDeleteActionAndAssociatedFrames = "DeleteActionAndAssociatedFrames";
        public static readonly string AutoPositionAddFrameToAction = "AddFrameToAction";
        public static readonly string AutoPositionAddPauseToAction = "AddPauseToAction";
        public static readonly string SetPhrase = "SetPhrase";
        public static readonly string VideoPlay = "VideoPlay";
        public static readonly string VideoPlayLoop = "VideoPlayLoop";
        public static readonly string VideoStop = "VideoStop";
        public static readonly string VideoPause = "VideoPause";
        public static readonly string VideoResume = "VideoResume";
        /// <summary>
        /// The canvas commands share the "Canvas" prefix in both field name and value.
        /// </summary>
        public static readonly string CanvasSize = "CanvasSize";
        public static readonly string CanvasDrawLine = "CanvasDrawLine";
        public static readonly string CanvasDrawPixel = "CanvasDrawPixel";
        public static readonly string CanvasDrawCircle = "CanvasDrawCircle";
        public static readonly string CanvasDrawRectangle = "CanvasDrawRectangle";
        public static readonly string CanvasDrawCircleFill = "CanvasDrawCircleFill";
        public static readonly string CanvasDrawRectangleFill = "CanvasDrawRectangleFill";
        public static readonly string CanvasDrawString = "CanvasDrawString";
        public static readonly string CanvasClear = "CanvasClear";
        public static readonly string CanvasUndo = "CanvasUndo";
        public static readonly string CanvasUpdate = "CanvasUpdate";
        /// <summary>
        /// The voice settings all extend the plain SetVoice value with a suffix, so a prefix test
        /// for "SetVoice" would match all five.
        /// </summary>
        public static readonly string SetVoice = "SetVoice";
        public static readonly string SetVoiceAge = "SetVoiceAge";
        public static readonly string SetVoiceGender = "SetVoiceGender";
        public static readonly string SetVoiceRate = "SetVoiceRate";
        public static readonly string SetVoiceEmphasis = "SetVoiceEmphasis";
        public static readonly string PlaySound = "PlaySound";
        public static readonly string FlashChestLED = "FlashChestLED";
        public static readonly string SetChestLED = "SetChestLED";
        public static readonly string AdjustVolume = "AdjustVolume";
        /// <summary>
        /// The camera select values are all distinct even where one contains another's name. For
        /// example, "CameraSelectVerticalInHorizontal" contains "CameraSelectVertical", so matching
        /// must compare whole strings.
        /// </summary>
        public static readonly string CameraSelectNext = "CameraSelectNext";
        public static readonly string CameraSelectHorizontal = "CameraSelectHorizontal";
        public static readonly string CameraSelectVertical = "CameraSelectVertical";
        public static readonly string CameraSelectVerticalInHorizontal = "CameraSelectVerticalInHorizontal";
        public static readonly string CameraSelectHorizontalInVertical = "CameraSelectHorizontalInVertical";
        /// <summary>
        /// These last values are short generic words with no feature prefix, and each equals its
        /// field name.
        /// </summary>
        public static readonly string SetValue = "SetValue";
        public static readonly string Init = "Init";
        public static readonly string ClearHistory = "ClearHistory";
        public static readonly string ShowAutoPositionPose = "ShowAutoPositionPose";
        public static readonly string ScriptEnabled = "ScriptEnabled";
    }
}
