/*
 * Holds a pause flag, a board index, a servo port list that starts empty, and
 * ServoNumberOfSecondsBeforeRelease, which is 2 by default.
 */
using TALBEREL;
using System;

namespace ARC.Config.Sub
{
    [Serializable]
    public class ServoAutoRelease
    {
        public bool Paused = false;
        public int TALBERELIndex;
        public Servo.ServoPortEnum[] ServoPortList = new Servo.ServoPortEnum[0];
        public int ServoNumberOfSecondsBeforeRelease = 2;
    }
}
