/*
 * Holds a list of sound files, each a filename with its raw bytes, and a SoundDone script
 * definition.
 */
using System;

namespace ARC.Config.Sub
{
    [Serializable]
    public class SoundBoard
    {
        public SoundBoardConfig[] SoundBoardList = new SoundBoardConfig[0];
        public ARC.Config.Sub.Reusable.ScriptDefinition SoundDone = new ARC.Config.Sub.Reusable.ScriptDefinition();
    }

    public class SoundBoardConfig
    {
        /// <summary>
        /// Keeps the defaults, so each entry starts with an empty filename and empty contents
        /// rather than nulls.
        /// </summary>
        public SoundBoardConfig()
        {
        }

        /// <summary>
        /// Stores the caller's array by reference without copying it, so later changes to that
        /// array show through here.
        /// </summary>
        public SoundBoardConfig(string filename, byte[] contents)
        {
            Filename = filename;
            Contents = contents;
        }

        public string Filename = string.Empty;
        public byte[] Contents = new byte[0];
    }
}
