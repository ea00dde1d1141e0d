/*
 * Holds the text to speak, Hello Human by default, in the field SpeechSyntehsisText.
 */
using System;

namespace ARC.Config.Sub
{
    [Serializable]
    public class SpeechSynthesis
    {
        public string SpeechSyntehsisText = "Hello Human";
    }
}
