/*
 * Pairs one master servo descriptor with a list of slave descriptors that starts empty.
 */
using System;

namespace ARC.Config.Sub
{
    [Serializable]
    public class ServoRelative
    {
        public ServoDescriptor MasterServo = new ServoDescriptor();
        public ServoDescriptor[] Slaves = new ServoDescriptor[0];
    }
}
