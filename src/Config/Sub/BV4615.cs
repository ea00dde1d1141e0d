/*
 * Stores a list of byte values, each paired with a ScriptDefinition, plus a paused flag.
 */
using System;
using ARC.Config.Sub.Reusable;

namespace ARC.Config.Sub
{
    [Serializable]
    public class BV4615
    {
        /// <summary>
        /// There are five defaults, pairing 2, 8, 4, 6 and 5 with calls such as forward(); and
        /// stop(). If the saved XML has no list element, these defaults remain after loading.
        /// </summary>
        public BV4615Configuration[] BV4615ConfigurationList = new BV4615Configuration[]{
                                                                                        new BV4615Configuration(2, new ScriptDefinition(string.Empty, string.Empty, "forward();")),
                                                                                        new BV4615Configuration(8, new ScriptDefinition(string.Empty, string.Empty, "reverse()")),
                                                                                        new BV4615Configuration(4, new ScriptDefinition(string.Empty, string.Empty, "left(255, 1000)")),
                                                                                        new BV4615Configuration(6, new ScriptDefinition(string.Empty, string.Empty, "right(255, 1000)")),
                                                                                        new BV4615Configuration(5, new ScriptDefinition(string.Empty, string.Empty, "stop()")),
                                                                                                                          };

        public bool Paused;
    }

    public class BV4615Configuration
    {
        public byte Value;
        public ScriptDefinition Command = new ScriptDefinition();

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor. The Command initializer keeps
        /// Command non-null when no Command element is read.
        /// </summary>
        public BV4615Configuration() { }
        public BV4615Configuration(byte value, ScriptDefinition command)
        {
            Value = value;
            Command = command;
        }
    }
}
