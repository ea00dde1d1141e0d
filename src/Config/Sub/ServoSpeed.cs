/*
 * Holds a single servo descriptor, which starts on port NA at board index 0.
 */
using System;

namespace ARC.Config.Sub
{
    [Serializable]
    public class ServoSpeed
    {
        public ServoDescriptor ServoPort = new ServoDescriptor();
    }
}
