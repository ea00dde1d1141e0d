/*
 * Holds a list of servo descriptors that starts as an empty array rather than null.
 */
using TALBEREL;
using System;

namespace ARC.Config.Sub
{
    [Serializable]
    public class ServoSummary
    {
        public ServoDescriptor[] Servos = new ServoDescriptor[0];
    }
}
