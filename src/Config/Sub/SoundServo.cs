/*
 * Holds sound thresholds of 20 per side, a poll time of 100, a scalar of 1.5, variable names for
 * the left and right levels, and a servo list starting with one default descriptor.
 */
using System;

namespace ARC.Config.Sub
{
    [Serializable]
    public class SoundServo
    {
        public bool Paused = false;
        public int SoundLeftMinDB = 20;
        public int SoundRightMinDB = 20;
        public int SoundServoPollTime = 100;
        public float SoundServoScalar = 1.5f;

        public string VariableLeft = "$SoundLeft";
        public string VariableRight = "$SoundRight";

        public ServoDescriptor[] Servo = new ServoDescriptor[] { new ServoDescriptor() };
    }
}
