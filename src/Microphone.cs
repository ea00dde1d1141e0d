// Stand-in for the phone's microphone, a device this host does not have: a recording is silence as long as the recording lasted.
using System;
using System.Linq;
using System.Threading.Tasks;
using TALBEREL;

namespace ARC
{
    /// <summary>
    /// Records in the board's audio format (8-bit unsigned at EZBv4Sound.AUDIO_SAMPLE_BITRATE, 128
    /// being silence), so the bytes can go straight to SoundV4.PlayData.
    /// </summary>
    public class Microphone : IDisposable
    {
        private DateTime _started;
        private byte[] _recorded = new byte[0];

        public bool IsRecording { get; private set; }

        public bool HasRecordedData
        {
            get { return _recorded.Length > 0; }
        }

        public void StartRecording()
        {
            _started = DateTime.Now;
            IsRecording = true;
        }

        /// <summary>
        /// Ends the recording and returns its bytes; called when not recording it returns the last
        /// recording again.
        /// </summary>
        public Task<byte[]> StopRecording()
        {
            if (IsRecording)
            {
                IsRecording = false;
                int samples = (int)((DateTime.Now - _started).TotalSeconds * EZBv4Sound.AUDIO_SAMPLE_BITRATE);
                _recorded = Enumerable.Repeat((byte)128, samples).ToArray();
            }

            return Task.FromResult(_recorded);
        }

        public void Dispose()
        {
            IsRecording = false;
        }
    }
}
