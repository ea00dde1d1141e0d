/*
 * Holds the settings for one Wii remote: a ScriptDefinition for each button, each movement
 * direction, accelerometer updates and tracking start and stop, plus flags, the accelerometer
 * sensitivity, variable names and servo lists. Each script also has two string properties, one
 * writing its EZScript and one writing its BlocklyXML. Their getters always return empty text and
 * their setters ignore empty values. Writing through them can only fill a ScriptDefinition, and
 * reading them gives nothing back. The ScriptDefinition fields hold the real data.
 */
using ARC.Config.Sub.Reusable;

namespace ARC.Config.Sub
{
    public class WiiRemote
    {
        /// <summary>
        /// A new instance starts as remote 1, not 0.
        /// </summary>
        public int WiiRemoteNum = 1;

        /// <summary>
        /// Each new WiiRemote gets its own ScriptDefinition objects from these field initializers.
        /// </summary>
        public ScriptDefinition ScriptWiiButtonA = new ScriptDefinition();
        public string WiiButtonA
        {
            // Always returns empty text, whatever was set before.
            get
            {
                return string.Empty;
            }

            set
            {
                // An empty value leaves the stored EZScript as it was, so it cannot clear it. Null
                // does not equal string.Empty, so null passes this check and is stored.
                if (value != string.Empty)
                {
                    ScriptWiiButtonA.EZScript = value;
                }
            }
        }

        /// <summary>
        /// Follows the same rule as WiiButtonA, but the text goes to BlocklyXML, which
        /// GetScriptEditType ranks above EZScript.
        /// </summary>
        public string WiiButtonAXML
        {
            get
            {
                return string.Empty;
            }

            set
            {
                if (value != string.Empty)
                {
                    ScriptWiiButtonA.BlocklyXML = value;
                }
            }
        }

        /// <summary>
        /// Button B uses the same pair: WiiButtonB sets EZScript and WiiButtonBXML sets BlocklyXML.
        /// </summary>
        public ScriptDefinition ScriptWiiButtonB = new ScriptDefinition();
        public string WiiButtonB
        {
            get
            {
                return string.Empty;
            }

            set
            {
                if (value != string.Empty)
                {
                    ScriptWiiButtonB.EZScript = value;
                }
            }
        }

        /// <summary>
        /// If both this and WiiButtonB are set, both texts are kept and the edit type reports
        /// Blockly.
        /// </summary>
        public string WiiButtonBXML
        {
            get
            {
                return string.Empty;
            }

            set
            {
                if (value != string.Empty)
                {
                    ScriptWiiButtonB.BlocklyXML = value;
                }
            }
        }

        /// <summary>
        /// The minus button script is filled through the two setters below, just as button A is.
        /// </summary>
        public ScriptDefinition ScriptWiiButtonMinus = new ScriptDefinition();
        public string WiiButtonMinus
        {
            get
            {
                return string.Empty;
            }

            set
            {
                if (value != string.Empty)
                {
                    ScriptWiiButtonMinus.EZScript = value;
                }
            }
        }

        /// <summary>
        /// Writing empty text here keeps the earlier Blockly XML, so the XML cannot be cleared
        /// through this property.
        /// </summary>
        public string WiiButtonMinusXML
        {
            get
            {
                return string.Empty;
            }

            set
            {
                if (value != string.Empty)
                {
                    ScriptWiiButtonMinus.BlocklyXML = value;
                }
            }
        }

        /// <summary>
        /// The plus button script is filled the same way through WiiButtonPlus and
        /// WiiButtonPlusXML.
        /// </summary>
        public ScriptDefinition ScriptWiiButtonPlus = new ScriptDefinition();
        public string WiiButtonPlus
        {
            get
            {
                return string.Empty;
            }

            set
            {
                if (value != string.Empty)
                {
                    ScriptWiiButtonPlus.EZScript = value;
                }
            }
        }

        /// <summary>
        /// Only a non-empty value reaches ScriptWiiButtonPlus.BlocklyXML.
        /// </summary>
        public string WiiButtonPlusXML
        {
            get
            {
                return string.Empty;
            }

            set
            {
                if (value != string.Empty)
                {
                    ScriptWiiButtonPlus.BlocklyXML = value;
                }
            }
        }

        /// <summary>
        /// Button 1 script; its EZScript and BlocklyXML setters follow.
        /// </summary>
        public ScriptDefinition ScriptWiiButton1 = new ScriptDefinition();
        public string WiiButton1
        {
            get
            {
                return string.Empty;
            }

            set
            {
                if (value != string.Empty)
                {
                    ScriptWiiButton1.EZScript = value;
                }
            }
        }

        /// <summary>
        /// Non-empty text becomes ScriptWiiButton1's BlocklyXML, and reading this returns empty
        /// text.
        /// </summary>
        public string WiiButton1XML
        {
            get
            {
                return string.Empty;
            }

            set
            {
                if (value != string.Empty)
                {
                    ScriptWiiButton1.BlocklyXML = value;
                }
            }
        }


        /// <summary>
        /// Button 2 script, with the same EZScript and BlocklyXML setter pair as button 1.
        /// </summary>
        public ScriptDefinition ScriptWiiButton2 = new ScriptDefinition();
        public string WiiButton2
        {
            get
            {
                return string.Empty;
            }

            set
            {
                if (value != string.Empty)
                {
                    ScriptWiiButton2.EZScript = value;
                }
            }
        }

        public string WiiButton2XML
        {
            get
            {
                return string.Empty;
            }

            set
            {
                if (value != string.Empty)
                {
                    ScriptWiiButton2.BlocklyXML = value;
                }
            }
        }


        /// <summary>
        /// Defaults to true; the up, down, right, left and stop scripts follow it.
        /// </summary>
        public bool WiiUseMovement = true;

        //movement buttons

        public ScriptDefinition ScriptWiiUp = new ScriptDefinition();
        /// <summary>
        /// Only the setter has an effect: non-empty text becomes ScriptWiiUp's EZScript.
        /// </summary>
        public string WiiScriptUp
        {
            get
            {
                return string.Empty;
            }

            set
            {
                if (value != string.Empty)
                {
                    ScriptWiiUp.EZScript = value;
                }
            }
        }

        /// <summary>
        /// Non-empty text becomes ScriptWiiUp's BlocklyXML.
        /// </summary>
        public string WiiScriptUpXML
        {
            get
            {
                return string.Empty;
            }

            set
            {
                if (value != string.Empty)
                {
                    ScriptWiiUp.BlocklyXML = value;
                }
            }
        }


        /// <summary>
        /// Down direction script, with the same setter pair as up.
        /// </summary>
        public ScriptDefinition ScriptWiiDown = new ScriptDefinition();
        public string WiiScriptDown
        {
            get
            {
                return string.Empty;
            }

            set
            {
                if (value != string.Empty)
                {
                    ScriptWiiDown.EZScript = value;
                }
            }
        }

        public string WiiScriptDownXML
        {
            get
            {
                return string.Empty;
            }

            set
            {
                if (value != string.Empty)
                {
                    ScriptWiiDown.BlocklyXML = value;
                }
            }
        }


        /// <summary>
        /// Right direction script; WiiScriptRight and WiiScriptRightXML fill its EZScript and
        /// BlocklyXML.
        /// </summary>
        public ScriptDefinition ScriptWiiRight = new ScriptDefinition();
        public string WiiScriptRight
        {
            get
            {
                return string.Empty;
            }

            set
            {
                if (value != string.Empty)
                {
                    ScriptWiiRight.EZScript = value;
                }
            }
        }

        public string WiiScriptRightXML
        {
            get
            {
                return string.Empty;
            }

            set
            {
                if (value != string.Empty)
                {
                    ScriptWiiRight.BlocklyXML = value;
                }
            }
        }

        /// <summary>
        /// Left direction script, following the same pattern.
        /// </summary>
        public ScriptDefinition ScriptWiiLeft = new ScriptDefinition();
        public string WiiScriptLeft
        {
            get
            {
                return string.Empty;
            }

            set
            {
                if (value != string.Empty)
                {
                    ScriptWiiLeft.EZScript = value;
                }
            }
        }

        public string WiiScriptLeftXML
        {
            get
            {
                return string.Empty;
            }

            set
            {
                if (value != string.Empty)
                {
                    ScriptWiiLeft.BlocklyXML = value;
                }
            }
        }

        /// <summary>
        /// Stop script, following the same pattern as the four directions.
        /// </summary>
        public ScriptDefinition ScriptWiiStop = new ScriptDefinition();
        public string WiiScriptStop
        {
            get
            {
                return string.Empty;
            }

            set
            {
                if (value != string.Empty)
                {
                    ScriptWiiStop.EZScript = value;
                }
            }
        }

        public string WiiScriptStopXML
        {
            get
            {
                return string.Empty;
            }

            set
            {
                if (value != string.Empty)
                {
                    ScriptWiiStop.BlocklyXML = value;
                }
            }
        }

        //accelerometer

        public bool WiiUseAccelerometerServos = true;

        /// <summary>
        /// Written with the m suffix, so 0.1 is held exactly as a decimal rather than as a double.
        /// </summary>
        public decimal WiiAccelSensitivity = 0.1m;

        /// <summary>
        /// Default names of the X and Y accelerometer variables. They are public fields, so other
        /// code can replace them.
        /// </summary>
        public string WiiAccelVariableX = "$WiiAccelX";
        public string WiiAccelVariableY = "$WiiAccelY";

        /// <summary>
        /// Accelerometer script, set through WiiAccelScript and WiiAccelScriptXML below.
        /// </summary>
        public ScriptDefinition ScriptWiiAccel = new ScriptDefinition();
        public string WiiAccelScript
        {
            get
            {
                return string.Empty;
            }

            set
            {
                if (value != string.Empty)
                {
                    ScriptWiiAccel.EZScript = value;
                }
            }
        }

        public string WiiAccelScriptXML
        {
            get
            {
                return string.Empty;
            }

            set
            {
                if (value != string.Empty)
                {
                    ScriptWiiAccel.BlocklyXML = value;
                }
            }
        }


        /// <summary>
        /// Each axis starts as a one-element array holding a default ServoDescriptor. Because it is
        /// an array, the list can hold more than one servo.
        /// </summary>
        public ServoDescriptor[] ServoWiiX = { new ServoDescriptor() };

        public ServoDescriptor[] ServoWiiY = { new ServoDescriptor() };




        /// <summary>
        /// Script run on tracking start, with the same EZScript and BlocklyXML setter pair as the
        /// others.
        /// </summary>
        public ScriptDefinition ScriptWiiTrackingStart = new ScriptDefinition();
        public string WiiTrackingStart
        {
            get
            {
                return string.Empty;
            }

            set
            {
                if (value != string.Empty)
                {
                    ScriptWiiTrackingStart.EZScript = value;
                }
            }
        }

        public string WiiTrackingStartXML
        {
            get
            {
                return string.Empty;
            }

            set
            {
                if (value != string.Empty)
                {
                    ScriptWiiTrackingStart.BlocklyXML = value;
                }
            }
        }

        /// <summary>
        /// Tracking stop script; like every other pair in this class, its getters return empty
        /// text.
        /// </summary>
        public ScriptDefinition ScriptWiiTrackingStop = new ScriptDefinition();
        public string WiiTrackingStop
        {
            get
            {
                return string.Empty;
            }

            set
            {
                if (value != string.Empty)
                {
                    ScriptWiiTrackingStop.EZScript = value;
                }
            }
        }

        public string WiiTrackingStopXML
        {
            get
            {
                return string.Empty;
            }

            set
            {
                if (value != string.Empty)
                {
                    ScriptWiiTrackingStop.BlocklyXML = value;
                }
            }
        }
        /// <summary>
        /// A bool field with no initializer, so a new instance starts with false.
        /// </summary>
        public bool Paused;
    }


}
