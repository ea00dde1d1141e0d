/*
 * Holds a servo descriptor list that starts with one default entry on port NA.
 */
using System;

namespace ARC.Config.Sub
{
    [Serializable]
    public class ServoSlide
    {
        public ServoDescriptor[] ServoConfig = new ServoDescriptor[] { new ServoDescriptor()};
    }
}
