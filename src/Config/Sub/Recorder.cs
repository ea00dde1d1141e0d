/*
 * Holds an index and the recorded events, in an array that starts empty.
 */
using TALBEREL.Classes;

namespace ARC.Config.Sub
{
    public class Recorder
    {
        public int TALBERELIndex;
        public RecordingEvent[] RecorderEventList = new TALBEREL.Classes.RecordingEvent[] { };
    }
}
