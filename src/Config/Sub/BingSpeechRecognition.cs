/*
 * Holds speech-recognition settings: phrase-to-script pairs, a script for all results, a script
 * for when nothing is detected, variable names and flags. The four string properties only feed
 * text into ScriptAll and ScriptNotDetected. Their getters always return an empty string, so the
 * saved text lives in the ScriptDefinition objects.
 */
using System;
using ARC.Config.Sub.Reusable;

namespace ARC.Config.Sub
{
    [Serializable]
    public class BingSpeechRecognition
    {
        /// <summary>
        /// The getter always returns empty. The setter copies non-empty text into
        /// ScriptAll.EZScript.
        /// </summary>
        public string ScriptTXT
        {
            get
            {
                return string.Empty;
            }
            set
            {
                // An empty value is skipped, so an empty element leaves the existing script
                // unchanged. A null value is not equal to string.Empty, so it is assigned.
                if (value != string.Empty)
                {
                    ScriptAll.EZScript = value;
                }
            }
        }

        /// <summary>
        /// This works the same way as ScriptTXT, but writes into ScriptAll.BlocklyXML.
        /// </summary>
        public string ScriptXML
        {
            get
            {
                return string.Empty;
            }
            set
            {
                if (value != string.Empty)
                {
                    ScriptAll.BlocklyXML = value;
                }
            }
        }

        /// <summary>
        /// This works the same way as ScriptTXT, but writes into ScriptNotDetected.EZScript.
        /// </summary>
        public string NotDetectedScriptTXT
        {
            get
            {
                return string.Empty;
            }
            set
            {
                if (value != string.Empty)
                {
                    ScriptNotDetected.EZScript = value;
                }
            }
        }

        /// <summary>
        /// This works the same way as ScriptTXT, but writes into ScriptNotDetected.BlocklyXML.
        /// </summary>
        public string NotDetectedScriptXML
        {
            get
            {
                return string.Empty;
            }
            set
            {
                if (value != string.Empty)
                {
                    ScriptNotDetected.BlocklyXML = value;
                }
            }
        }

        /// <summary>
        /// The five default phrases each pair with a movement call such as "forward();". They
        /// remain in place only if no saved list replaces them.
        /// </summary>
        public SpeechRecognitionConfig[] SpeechRecognitionList = new SpeechRecognitionConfig[]{
                                                                                        new SpeechRecognitionConfig("robot move forward", new ScriptDefinition(string.Empty, string.Empty, "forward();")),
                                                                                        new SpeechRecognitionConfig("robot move reverse", new ScriptDefinition(string.Empty, string.Empty, "reverse();")),
                                                                                        new SpeechRecognitionConfig("robot turn left", new ScriptDefinition(string.Empty, string.Empty, "left(255, 1000);")),
                                                                                        new SpeechRecognitionConfig("robot turn right", new ScriptDefinition(string.Empty, string.Empty, "right(255, 1000);")),
                                                                                        new SpeechRecognitionConfig("robot stop", new ScriptDefinition(string.Empty, string.Empty, "stop();")),
                                                                                                                          };

        /// <summary>
        /// These are created at construction, so the property setters above have an object to write
        /// into on a new instance.
        /// </summary>
        public ScriptDefinition ScriptAll = new ScriptDefinition();
        public ScriptDefinition ScriptNotDetected = new ScriptDefinition();
        /// <summary>
        /// The default variable names are "$BingSpeech" and "$BingSpeechConfidence".
        /// </summary>
        public string Variable = "$BingSpeech";
        public string Variable_Confidence = "$BingSpeechConfidence";
        public bool AutoRecordingEnabled;
        public bool StripPuncutation = true;
        public int LanguageId;
    }
}
