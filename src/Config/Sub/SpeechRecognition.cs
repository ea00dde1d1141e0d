/*
 * Holds speech recognition settings: a list of phrases, each carrying a ScriptDefinition, a
 * confidence value of 0.75, and enable and disable phrases. It also keeps four script definitions
 * (enable, disable, any command, low confidence), variable names for the phrase and its
 * confidence, and a culture name. Eight string properties always read as empty and forward
 * non-empty text into those four definitions as EZScript or BlocklyXML. The definitions are
 * therefore the only place that script text is kept.
 */
using ARC.Config.Sub.Reusable;
using TALBEREL;
using System;

namespace ARC.Config.Sub
{
    [Serializable]
    public class SpeechRecognition
    {
        public bool Paused = false;

        /// <summary>
        /// Pairs with SpeechRecognitionEnableCommandXML: this one writes
        /// ScriptEnableCommand.EZScript and the other writes its BlocklyXML, so both can be loaded
        /// into one definition in either order. An empty value is ignored.
        /// </summary>
        public string SpeechRecognitionEnableCommand
        {
            get { return string.Empty; }
            set { if (value != string.Empty) ScriptEnableCommand.EZScript = value; }
        }

        public string SpeechRecognitionEnableCommandXML
        {
            get { return string.Empty; }
            set { if (value != string.Empty) ScriptEnableCommand.BlocklyXML = value; }
        }

        /// <summary>
        /// The Disable pair works the same way but targets ScriptDisableCommand.
        /// </summary>
        public string SpeechRecognitionDisableCommand
        {
            get { return string.Empty; }
            set { if (value != string.Empty) ScriptDisableCommand.EZScript = value; }
        }

        public string SpeechRecognitionDisableCommandXML
        {
            get { return string.Empty; }
            set { if (value != string.Empty) ScriptDisableCommand.BlocklyXML = value; }
        }

        /// <summary>
        /// Script and ScriptXML feed ScriptAnyCommand, not a definition named after them.
        /// </summary>
        public string Script
        {
            get { return string.Empty; }
            set { if (value != string.Empty) ScriptAnyCommand.EZScript = value; }
        }
        public string ScriptXML
        {
            get { return string.Empty; }
            set { if (value != string.Empty) ScriptAnyCommand.BlocklyXML = value; }
        }

        /// <summary>
        /// LowConfidenceScript and LowConfidenceScriptXML feed ScriptLowConfidence.
        /// </summary>
        public string LowConfidenceScript
        {
            get { return string.Empty; }
            set { if (value != string.Empty) ScriptLowConfidence.EZScript = value; }
        }

        public string LowConfidenceScriptXML
        {
            get { return string.Empty; }
            set { if (value != string.Empty) ScriptLowConfidence.BlocklyXML = value; }
        }
        /// <summary>
        /// Seven default phrases. Each gets a new ScriptDefinition with empty strings in its first
        /// two arguments and one line of script in the third. The last two call ControlCommand on
        /// "Speech Recognition" with PhrasesShow and PhrasesHide. Every new SpeechRecognition
        /// builds its own array and definitions, so editing one instance's defaults leaves the
        /// others alone.
        /// </summary>
        public SpeechRecognitionConfig[] SpeechRecognitionList = new[] 
        { 
            new SpeechRecognitionConfig("robot move forward", new Reusable.ScriptDefinition("", "", "Movement.forward();") ),
            new SpeechRecognitionConfig("robot move reverse", new Reusable.ScriptDefinition("", "", "Movement.reverse();") ),
            new SpeechRecognitionConfig("robot turn left", new Reusable.ScriptDefinition("", "", "Movement.left(255, 1000);") ),
            new SpeechRecognitionConfig("robot turn right", new Reusable.ScriptDefinition("", "", "Movement.right(255, 1000);") ),
            new SpeechRecognitionConfig("robot stop", new Reusable.ScriptDefinition("", "", "Movement.stop();") ), 
            new SpeechRecognitionConfig("robot show phrase list", new Reusable.ScriptDefinition("", "", "ControlCommand(\"Speech Recognition\", \"PhrasesShow\");") ),
            new SpeechRecognitionConfig("robot hide phrase list", new Reusable.ScriptDefinition("", "", "ControlCommand(\"Speech Recognition\", \"PhrasesHide\");") ),
        };
       

        
        /// <summary>
        /// Converted from the double literal 0.75, which gives exactly 0.75 as a decimal.
        /// </summary>
        public decimal SpeechRecognitionConfidence = (decimal)0.75;
        public string SpeechRecognitionEnablePhrase = string.Empty;
        public string SpeechRecognitionDisablePhrase = string.Empty;

        /// <summary>
        /// Created up front, so the string property setters never meet a null definition unless one
        /// of these fields is set to null.
        /// </summary>
        public ARC.Config.Sub.Reusable.ScriptDefinition ScriptEnableCommand = new ARC.Config.Sub.Reusable.ScriptDefinition();
        public ARC.Config.Sub.Reusable.ScriptDefinition ScriptDisableCommand = new ARC.Config.Sub.Reusable.ScriptDefinition();
        public ARC.Config.Sub.Reusable.ScriptDefinition ScriptAnyCommand = new ARC.Config.Sub.Reusable.ScriptDefinition();
        public ARC.Config.Sub.Reusable.ScriptDefinition ScriptLowConfidence = new ARC.Config.Sub.Reusable.ScriptDefinition();

        /// <summary>
        /// Names of script variables, with their $ prefix, that hold the heard phrase and its
        /// confidence.
        /// </summary>
        public string VariablePhrase = "$SpeechPhrase";
        public string VariableConfidence = "$SpeechConfidence";
        /// <summary>
        /// A culture name in language-region form, en-US by default.
        /// </summary>
        public string DesiredCulture = "en-US";
    }

    /// <summary>
    /// One phrase and its script. The parameterless constructor keeps an empty phrase and a fresh
    /// definition. The two-argument constructor replaces the definition with the caller's object,
    /// which is shared, not copied.
    /// </summary>
    public class SpeechRecognitionConfig
    {
        public SpeechRecognitionConfig()
        {
        }

        public SpeechRecognitionConfig(string phrase, ARC.Config.Sub.Reusable.ScriptDefinition scriptDefinition)
        {
            Phrase = phrase;
            ScriptDefinition = scriptDefinition;
        }

        public string Phrase = string.Empty;

        /// <summary>
        /// Command and CommandXML forward into whichever ScriptDefinition this entry holds at that
        /// time. After the two-argument constructor, setting them writes into the caller's object.
        /// </summary>
        public string Command
        {
            get { return string.Empty; }
            set { if (value != string.Empty) ScriptDefinition.EZScript = value; }
        }

        public string CommandXML
        {
            get { return string.Empty; }
            set { if (value != string.Empty) ScriptDefinition.BlocklyXML = value; }
        }
        public ARC.Config.Sub.Reusable.ScriptDefinition ScriptDefinition = new ARC.Config.Sub.Reusable.ScriptDefinition();
    }
}
