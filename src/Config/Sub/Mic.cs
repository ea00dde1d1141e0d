/*
 * Microphone settings: recording level, a sample rate taken from EZBv4Sound.AUDIO_SAMPLE_BITRATE,
 * auto-record and pause flags, and the time-stretch sample size and loop count.
 */
using TALBEREL;
using System;

namespace ARC.Config.Sub
{
    [Serializable]
    public class Mic
    {
        public int After = 100;
        public bool AutoRecord;
        public int RecordingLevel = 100;
        public int SampleRate = TALBEREL.EZBv4Sound.AUDIO_SAMPLE_BITRATE;

        public bool Paused;

        public bool TimeStrech;
        public int TimeStretchSampleSize = 100;
        public int TimeStretchLoopCount = 2;
    }
}
