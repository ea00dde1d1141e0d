/*
 * Holds settings for matching tweets: pause and debug flags, an AllTweets switch, a username, a
 * poll interval of 30 seconds, and a list of phrases. Each phrase has a ScriptDefinition plus
 * Command and CommandXML properties that always read as empty and forward non-empty text into it.
 */
using ARC.Config.Sub.Reusable;
using TALBEREL;
using System;

namespace ARC.Config.Sub
{
    [Serializable]
    public class TwitterRecognition
    {
        public bool Paused= false;
        public bool DebugMode = false;
        public bool AllTweets;

        /// <summary>
        /// Five default phrases whose scripts call forward, reverse, left, right and stop with no
        /// object prefix. Each new instance builds its own array and definitions.
        /// </summary>
        public TwitterRecognitionConfig[] TwitterRecognitionList = new[]
        {
            new TwitterRecognitionConfig("robot move forward", new Reusable.ScriptDefinition("", "", "forward();")),
            new TwitterRecognitionConfig("robot move reverse", new Reusable.ScriptDefinition("", "", "reverse();")),
            new TwitterRecognitionConfig("robot turn left", new Reusable.ScriptDefinition("", "", "left(255, 1000);")),
            new TwitterRecognitionConfig("robot turn right", new Reusable.ScriptDefinition("", "", "right(255, 1000);")),
            new TwitterRecognitionConfig("robot stop", new Reusable.ScriptDefinition("", "", "stop();"))
        };
        /// <summary>
        /// Starts empty.
        /// </summary>
        public string TwitterUsername = string.Empty;
        public int TwitterPollIntervalSeconds = 30;
    }
    public class TwitterRecognitionConfig
    {
        public TwitterRecognitionConfig()
        {
        }

        /// <summary>
        /// Keeps the passed ScriptDefinition object itself, so two entries built from one
        /// definition share it, and a later Command or CommandXML set on either changes both.
        /// </summary>
        public TwitterRecognitionConfig(string phrase, ARC.Config.Sub.Reusable.ScriptDefinition scriptDefinition)
        {
            Phrase = phrase;
            ScriptDefinition = scriptDefinition;
        }

        public string Phrase = string.Empty;

        /// <summary>
        /// A non-empty value becomes EZScript; an empty one is ignored. CommandXML writes
        /// BlocklyXML instead, so the two do not overwrite each other.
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
