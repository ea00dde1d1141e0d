/*
 * Holds delay values for vowel (40), period (300), constant (90) and start (460), a pause flag,
 * and a servo list starting with one default descriptor.
 */
using System;

namespace ARC.Config.Sub
{
    [Serializable]
    public class TalkServo
    {
        public bool Paused = false;
        public int VowelDelay = 40;
        public int PeriodDelay = 300;
        public int ConstantDelay = 90;
        public int StartDelay = 460;

        public ServoDescriptor[] Servo = new ServoDescriptor[] { new ServoDescriptor() };
    }
}
