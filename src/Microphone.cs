using System;
using System.IO;
using System.Threading.Tasks;
using Android.Media;
using TALBEREL;

namespace ARC
{
    /// <summary>
    /// Records the phone's microphone through Android's audio recorder in the board's audio format
    /// (8-bit unsigned at EZBv4Sound.AUDIO_SAMPLE_BITRATE, 128 being silence), so the bytes can go
    /// straight to SoundV4.PlayData.
    /// </summary>
    public class Microphone : IDisposable
    {
        private AudioRecord _recorder;
        private Task<byte[]> _reading;
        private byte[] _recorded = new byte[0];

        public bool IsRecording { get; private set; }

        public bool HasRecordedData
        {
            get { return _recorded.Length > 0; }
        }

        public void StartRecording()
        {
            int size = AudioRecord.GetMinBufferSize(EZBv4Sound.AUDIO_SAMPLE_BITRATE, ChannelIn.Mono, Encoding.Pcm8bit);
            _recorder = new AudioRecord(AudioSource.Mic, EZBv4Sound.AUDIO_SAMPLE_BITRATE, ChannelIn.Mono, Encoding.Pcm8bit, size);
            _recorder.StartRecording();
            IsRecording = true;

            // Reads until the recorder, once stopped, has nothing more.
            _reading = Task.Run(() =>
            {
                MemoryStream recording = new MemoryStream();
                byte[] buffer = new byte[size];
                for (int n; (n = _recorder.Read(buffer, 0, size)) > 0;)
                    recording.Write(buffer, 0, n);
                return recording.ToArray();
            });
        }

        /// <summary>
        /// Ends the recording and returns its bytes; called when not recording it returns the last
        /// recording again.
        /// </summary>
        public async Task<byte[]> StopRecording()
        {
            if (IsRecording)
            {
                IsRecording = false;
                _recorder.Stop();
                _recorded = await _reading;
                _recorder.Release();
            }

            return _recorded;
        }

        public void Dispose()
        {
            StopRecording();
        }
    }
}
