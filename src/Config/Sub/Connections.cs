/*
 * A single-slot list of connection port names, starting with one empty entry.
 */
using System;

namespace ARC.Config.Sub
{
    [Serializable]
    public class Connections
    {
        public string[] ConnectionPorts = new string[1] { String.Empty };
    }
}
