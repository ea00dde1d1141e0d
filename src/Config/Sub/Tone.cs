/*
 * Holds a board index, a digital port starting at D8, a KeyboardNoteLengh of 100, a
 * RandomNoteLength of 25 and a RandomNoteCount of 20.
 */
using System;

namespace ARC.Config.Sub
{
    [Serializable]
    public class Tone
    {
        public int TALBERELIndex;

        public TALBEREL.Digital.DigitalPortEnum DigitalPort = TALBEREL.Digital.DigitalPortEnum.D8;
        public int KeyboardNoteLengh = 100;
        public int RandomNoteLength = 25;
        public int RandomNoteCount = 20;
    }
}
