/*
 * Holds a sound list where each SoundBoardv4Config has a GUID, a filename, compressed bytes and a
 * list of scripts. Each SoundBoardv4Script has its own GUID, a sample position and a
 * ScriptDefinition. Script and ScriptXML always read as empty and forward non-empty text into that
 * definition.
 */
using System;

namespace ARC.Config.Sub
{
    /// <summary>
    /// Sound board for a board chosen by TALBERELIndex, with scripts set at sample positions.
    /// </summary>
    [Serializable]
    public class SoundBoardv4
    {
        public int TALBERELIndex;
        public SoundBoardv4Config[] SoundBoardList = new SoundBoardv4Config[0];
    }

    public class SoundBoardv4Config
    {
        /// <summary>
        /// Each new instance gets a fresh GUID from this initializer, which runs before either
        /// constructor. A stored value replaces it only if something assigns this field afterwards.
        /// </summary>
        public string GUID = Guid.NewGuid().ToString();
        public SoundBoardv4Config()
        {
        }

        /// <summary>
        /// Puts the array, as given and uncopied, into ContentsCompressed. This constructor does no
        /// compression itself.
        /// </summary>
        public SoundBoardv4Config(string filename, byte[] contents)
        {
            Filename = filename;
            ContentsCompressed = contents;
        }

        public string Filename = string.Empty;
        public byte[] ContentsCompressed = new byte[0];
        public SoundBoardv4Script[] Scripts = new SoundBoardv4Script[0];
    }

    public class SoundBoardv4Script
    {
        public string GUID = Guid.NewGuid().ToString();
        /// <summary>
        /// Starts at 0 when not set.
        /// </summary>
        public int SamplePosition;

        public string Script
        {
            get { return string.Empty; }
            set { if (value != string.Empty) ScriptDefinition.EZScript = value; }
        }

        public string ScriptXML
        {
            get { return string.Empty; }
            set { if (value != string.Empty) ScriptDefinition.BlocklyXML = value; }
        }

        public ARC.Config.Sub.Reusable.ScriptDefinition ScriptDefinition = new ARC.Config.Sub.Reusable.ScriptDefinition();

        /// <summary>
        /// Returns whatever ScriptDefinition.ToString gives for this script's definition.
        /// </summary>
        public override string ToString()
        {
            return ScriptDefinition.ToString();
        }
    }

  }
