/*
 * Holds the settings of a camera device control as serializable public fields with defaults:
 * tracking modes and their tuning numbers, servo and movement limits, image adjustments, recording
 * options, script variable names, colour and QR-code lists, and the scripts run on events such as
 * an object found or lost. Script text lives in ScriptDefinition objects. A set of string
 * properties only feeds those objects: each reads back as empty and copies any non-empty value
 * written to it into the matching EZScript or BlocklyXML. QRCodeConfig pairs one QR code string
 * with its own ScriptDefinition in the same way.
 */
using System;
using System.Drawing;
using ARC.Config.Sub.Reusable;
using TALBEREL;
using TALBEREL.CameraDetection;
using TALBEREL.Generic;

namespace ARC.Config.Sub
{
    [Serializable]
    public class CameraDevice
    {
        #region Enums
        /// <summary>
        /// Ordering choices for detected blobs; SortBlobsBy selects one and defaults to
        /// LargeToSmall. Members are numbered from 0 in declaration order, so inserting a member
        /// shifts the numeric value of every member after it.
        /// </summary>
        [Serializable]
        public enum SortBlobs
        {
            LargeToSmall,
            SmallToLarge,
            TopToBottom,
            BottomToTop,
            LeftToRight,
            RightToLeft
        }

        /// <summary>
        /// Preview modes; CameraPreviewType defaults to Processed.
        /// </summary>
        [Serializable]
        public enum CameraPreviewTypeEnum
        {
            Off,
            Processed,
            Original
        }

        #endregion
        #region User Settings
        /// <summary>
        /// The found and lost scripts each start as an empty ScriptDefinition rather than null, so
        /// the proxy setters below can write into them straight away.
        /// </summary>
        public ScriptDefinition ScriptObjectFound = new ScriptDefinition();
        public ScriptDefinition ScriptObjectLost = new ScriptDefinition();
        /// <summary>
        /// Write-only proxy. The getter always returns string.Empty, so reading it never shows the
        /// stored script. The setter copies a value into ScriptObjectFound.EZScript only when it
        /// differs from string.Empty, so writing "" leaves the stored script as it was. Null is not
        /// equal to string.Empty, so null is copied. Example: setting "a" stores "a", and setting
        /// "" afterwards keeps "a".
        /// </summary>
        public string CameraScriptObjectFound
        {
            get { return string.Empty; }
            set
            {
                if (value != string.Empty)
                    ScriptObjectFound.EZScript = value;
            }
        }
        /// <summary>
        /// Same pattern for the BlocklyXML side of ScriptObjectFound. EZScript and BlocklyXML are
        /// written by separate properties, so setting one leaves the other untouched.
        /// </summary>
        public string CameraScriptObjectFoundXML
        {
            get { return string.Empty; }
            set
            {
                if (value != string.Empty)
                    ScriptObjectFound.BlocklyXML = value;
            }
        }
        /// <summary>
        /// Mirrors the found pair, feeding ScriptObjectLost.
        /// </summary>
        public string CameraScriptObjectLost
        {
            get { return string.Empty; }
            set
            {
                if (value != string.Empty)
                    ScriptObjectLost.EZScript = value;
            }
        }
        public string CameraScriptObjectLostXML
        {
            get { return string.Empty; }
            set
            {
                if (value != string.Empty)
                    ScriptObjectLost.BlocklyXML = value;
            }
        }
        /// <summary>
        /// The glyph proxies write into ScriptGlyph1 to ScriptGlyph4, which are declared further
        /// down. Field initializers run before any setter can be called, so those objects already
        /// exist here.
        /// </summary>
        public string CameraScriptGlyph1
        {
            get { return string.Empty; }
            set
            {
                if (value != string.Empty)
                    ScriptGlyph1.EZScript = value;
            }
        }
        public string CameraScriptGlyph1XML
        {
            get { return string.Empty; }
            set
            {
                if (value != string.Empty)
                    ScriptGlyph1.BlocklyXML = value;
            }
        }
        public string CameraScriptGlyph2
        {
            get { return string.Empty; }
            set
            {
                if (value != string.Empty)
                    ScriptGlyph2.EZScript = value;
            }
        }
        public string CameraScriptGlyph2XML
        {
            get { return string.Empty; }
            set
            {
                if (value != string.Empty)
                    ScriptGlyph2.BlocklyXML = value;
            }
        }
        public string CameraScriptGlyph3
        {
            get { return string.Empty; }
            set
            {
                if (value != string.Empty)
                    ScriptGlyph3.EZScript = value;
            }
        }
        public string CameraScriptGlyph3XML
        {
            get { return string.Empty; }
            set
            {
                if (value != string.Empty)
                    ScriptGlyph3.BlocklyXML = value;
            }
        }
        public string CameraScriptGlyph4
        {
            get { return string.Empty; }
            set
            {
                if (value != string.Empty)
                    ScriptGlyph4.EZScript = value;
            }
        }
        public string CameraScriptGlyph4XML
        {
            get { return string.Empty; }
            set
            {
                if (value != string.Empty)
                    ScriptGlyph4.BlocklyXML = value;
            }
        }
        public bool CameraUseGridLines = true;
        public int CameraMovementTrackingDelay = 50;
        public SortBlobs SortBlobsBy = SortBlobs.LargeToSmall;
        public int CameraMotionTrackSize = 10;
        public int CameraMotionTrackColorSensitivity = 80;
        public int CameraMotionTrackFrameCount = 10;
        public int CameraColorTrackBrightness = 110;
        public int CameraColorTrackSize = 10;
        public ValuePair CameraDeviceName = new ValuePair();
        public int CameraLeftQuad2 = -1;
        public int CameraRightQuad2 = -1;
        public int CameraTopQuad2 = -1;
        public int CameraBottomQuad2 = -1;
        public bool CameraUseTrackingScripts = true;
        /// <summary>
        /// Each servo list starts with one default ServoDescriptor, so element 0 exists on a fresh
        /// instance.
        /// </summary>
        public ServoDescriptor[] CameraServoHorizontal = new ServoDescriptor[] { new ServoDescriptor() };
        public ServoDescriptor[] CameraServoVertical = new ServoDescriptor[] { new ServoDescriptor() };
        public int CameraScriptFrameCountMax = 15;
        public int CameraObjectCountMax = 4;
        public int CameraServoVerticalIncrement = 2;
        public int CameraServoHorizontalIncrement = 3;
        public ScriptDefinition ScriptCameraStart = new ScriptDefinition();
        public ScriptDefinition ScriptCameraStop = new ScriptDefinition();
        public ScriptDefinition ScriptGlyph1 = new ScriptDefinition();
        public ScriptDefinition ScriptGlyph2 = new ScriptDefinition();
        public ScriptDefinition ScriptGlyph3 = new ScriptDefinition();
        public ScriptDefinition ScriptGlyph4 = new ScriptDefinition();
        public bool CameraAllowForwardMovement = true;
        public bool CameraAllowLeftRightMovement = true;
        public bool CameraHideSettings = false;
        public bool CameraPositionTracking = false;
        public bool CameraServoTracking = false;
        public bool CameraMovementTracking = false;
        public bool CameraTrackingQRCode = false;
        /// <summary>
        /// Glyph images start as zero-length arrays rather than null, so a Length check works on a
        /// fresh instance without a null test.
        /// </summary>
        public byte[] CameraGlyph1Image = new byte[0];
        public byte[] CameraGlyph2Image = new byte[0];
        public byte[] CameraGlyph3Image = new byte[0];
        public byte[] CameraGlyph4Image = new byte[0];
        public bool CameraTrackingColor = false;
        public bool CameraTrackingCustomHaar = false;
        public bool UseDynamicTurnSpeed = false;
        public bool UseMovementDelay = false;
        public bool CameraTrackingMotion = false;
        public bool CameraTrackingFace = false;
        public bool CameraTrackingGlyph = false;
        /// <summary>
        /// YCbCr ranges
        /// </summary>
        public bool CameraTrackingCustomCbCrColor = false;
        /// <summary>
        /// HSV ranges
        /// </summary>
        public bool CameraTrackingCustomColor = false;
        public bool CameraTrackingObject = false;
        public TALBEREL.CameraDetection.ColorDetection.ColorEnum CameraColorTrackColor;
        public int DisplaySkipNthFrame = 0;
        public bool CameraTurnOvershootProtection = false;
        public bool CameraAllowUpDownMovement = false;
        public int CameraImageBrightness = 0;
        public int CameraImageContrast = 0;
        public float CameraImageSaturation = 0;
        public bool CameraSharpenImage = false;
        public bool ControlMovementSpeed = true;
        /// <summary>
        /// Turning and forward speeds start at MovementManager.MAX_SPEED, and the turning minimums
        /// start at 10. All are bytes, so any stored value lies between 0 and 255.
        /// </summary>
        public byte MovementSpeedTurningLeft = MovementManager.MAX_SPEED;
        public byte MovementSpeedTurningRight = MovementManager.MAX_SPEED;
        public byte MovementSpeedTurningLeftMin = 10;
        public byte MovementSpeedTurningRightMin = 10;
        public byte MovementSpeedForwardLeftWheel = MovementManager.MAX_SPEED;
        public byte MovementSpeedForwardRightWheel = MovementManager.MAX_SPEED;
        public byte SnapshotQuality = 100;
        public string HaarCascadeXML = String.Empty;
        public string HaarCascadeFilename = String.Empty;
        public byte GridTransparency = 128;
        public int AVIBitRate = 2500000; // 2.5 megabits
        public CameraPreviewTypeEnum CameraPreviewType = CameraPreviewTypeEnum.Processed;
        public bool AVITitle = true;
        /// <summary>
        /// The stored text includes the surrounding double-quote characters as part of the string.
        /// </summary>
        public string AVIText = "\"tortarex.com\"";
        public int AVITitleLength = 2;
        public bool StopOnError = false;
        /// <summary>
        /// Default variable names; each is a plain editable string whose default begins with $.
        /// </summary>
        public string VariableGlyphNumber = "$CameraObjectGlyphNumber";
        public string VariableCameraActive = "$IsCameraActive";
        public string VariableTrackingType = "$CameraTrackingType";
        public string VariableTrackingStatus = "$CameraIsTracking";
        public string VariableCenterX = "$CameraObjectCenterX";
        public string VariableCenterY = "$CameraObjectCenterY";
        public string VariableLeft = "$CameraObjectX";
        public string VariableTop = "$CameraObjectY";
        public string VariableWidth = "$CameraObjectWidth";
        public string VariableHeight = "$CameraObjectHeight";
        public string VariableHorizontalQuadrant = "$CameraObjectHorizontalQuadrant";
        public string VariableVerticalQuadrant = "$CameraObjectVerticalQuadrant";
        public string VariableObjectCount = "$CameraObjectCount";
        public string VariableCameraResolutionWidth = "$CameraResolutionWidth";
        public string VariableCameraResolutionHeight = "$CameraResolutionHeight";
        public string VariableObjectRotation = "$CameraObjectRotation";
        public string VariableObjectShapeType = "$CameraObjectShape";
        public RotateFlipType Rotate = RotateFlipType.RotateNoneFlipNone;
        /// <summary>
        /// The custom resolution defaults to 320 by 240 pixels.
        /// </summary>
        public Size ResolutionCustom = new Size(320, 240);
        /// <summary>
        /// Starts as an empty array, not null; entries are QRCodeConfig objects.
        /// </summary>
        public QRCodeConfig[] QRCodes = new QRCodeConfig[] {};
        public ScriptDefinition ScriptQRNotFound = new ScriptDefinition();
        /// <summary>
        /// Proxy for ScriptQRNotFound with the same empty-read and skip-on-empty rules. It sets
        /// only EZScript, because this class has no BlocklyXML proxy for this script.
        /// </summary>
        public string QRCodeNotFoundScript
        {
            get { return string.Empty; }
            set
            {
                if (value != string.Empty)
                    ScriptQRNotFound.EZScript = value;
            }
        }
        public string VariableQRCode = "$CameraQRCode";
        /// <summary>
        /// Face size bounds default to 60 and 300, with a minimum detect count of 3. These fields
        /// are stored as given, with no range checks here.
        /// </summary>
        public int FaceDetectionMinSize = 60;
        public int FaceDetectionMaxSize = 300;
        public int FaceDetectionMininumDetectCount = 3;
        public string VariableColor = "$CameraObjectColor";
        public string VariableObjectName = "$CameraObjectName";
        /// <summary>
        /// Both custom colour lists start with one entry named "Unnamed Color", so a fresh instance
        /// has one item in each.
        /// </summary>
        public TALBEREL.Classes.CustomColorConfig[] CustomColorConfigs = new TALBEREL.Classes.CustomColorConfig[] { new TALBEREL.Classes.CustomColorConfig("Unnamed Color", false, 25, 0, 360, 0f, 1f, 0f, 1f) };
        public TALBEREL.Classes.CustomYCbCrColorConfig[] CustomYCbCrColorConfigs = new TALBEREL.Classes.CustomYCbCrColorConfig[] { new TALBEREL.Classes.CustomYCbCrColorConfig("Unnamed Color", false, 25, 0f, 1f, 0f, 1f, 0f, 1f) };

        #endregion
    }

    /// <summary>
    /// Pairs a QR code string with the script tied to it; both fields start non-null.
    /// </summary>
    [Serializable]
    public class QRCodeConfig
    {
        public string QRCode = string.Empty;
        public ScriptDefinition ScriptDefinition = new ScriptDefinition();

        /// <summary>
        /// Leaves the field defaults in place: an empty code and a new ScriptDefinition.
        /// </summary>
        public QRCodeConfig()
        {

        }

        /// <summary>
        /// Stores both arguments as given. The ScriptDefinition reference is kept rather than
        /// copied, and a null argument replaces the default object.
        /// </summary>
        public QRCodeConfig(string qrCode, ScriptDefinition scriptDefinition)
        {
            QRCode = qrCode;
            ScriptDefinition = scriptDefinition;
        }

        /// <summary>
        /// Proxy that writes non-empty text into ScriptDefinition.EZScript, not into QRCode, and
        /// reads back as empty.
        /// </summary>
        public string Code
        {
            get { return string.Empty; }
            set
            {
                if (value != string.Empty)
                    ScriptDefinition.EZScript = value;
            }
        }
        /// <summary>
        /// Same rules for ScriptDefinition.BlocklyXML.
        /// </summary>
        public string BlocklyXML
        {
            get { return string.Empty; }
            set
            {
                if (value != string.Empty)
                    ScriptDefinition.BlocklyXML = value;
            }
        }
    }
}
