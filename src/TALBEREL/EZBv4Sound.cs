using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace TALBEREL
{
    /// <summary>
    /// Plays sound on the board's speaker: 8-bit unsigned mono samples at AUDIO_SAMPLE_BITRATE,
    /// streamed in real time from a background thread. A new sound stops the one playing.
    /// </summary>
    public class EZBv4Sound
    {
        public const int AUDIO_SAMPLE_BITRATE = 14700;

        /// <summary>
        /// Samples sent per request: 100 ms of sound.
        /// </summary>
        private const int CHUNK = AUDIO_SAMPLE_BITRATE / 10;

        public delegate void OnPlayProgressHandler(int samplePosition);
        /// <summary>
        /// Raised for each progress position passed to PlayData once playback reaches it.
        /// </summary>
        public event OnPlayProgressHandler OnPlayProgress;

        public delegate void OnStartPlayingHandler();
        public event OnStartPlayingHandler OnStartPlaying;

        public delegate void OnStopPlayingHandler();
        public event OnStopPlayingHandler OnStopPlaying;

        private readonly TALBEREL _talberel;
        private readonly object _lock = new object();
        private Thread _thread;
        private int _playId;

        /// <summary>
        /// Loudness in percent: 100 plays samples as they are, 200 doubles their swing.
        /// </summary>
        public decimal Volume { get; set; } = 100;

        internal EZBv4Sound(TALBEREL talberel)
        {
            _talberel = talberel;
        }

        public void PlayData(byte[] data)
        {
            PlayData(data, new int[0]);
        }

        /// <summary>
        /// The stream is read to its end before this returns, so it may be closed afterwards.
        /// </summary>
        public void PlayData(Stream data)
        {
            PlayData(data, new int[0]);
        }

        public void PlayData(Stream data, int[] progressSamplePositions)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                data.CopyTo(ms);
                PlayData(ms.ToArray(), progressSamplePositions);
            }
        }

        /// <summary>
        /// Plays the sound and returns when it has ended or was stopped.
        /// </summary>
        public void PlayDataWait(Stream data)
        {
            PlayData(data);
            Thread t = _thread;
            if (t != null && t != Thread.CurrentThread)
                t.Join();
        }

        private void PlayData(byte[] data, int[] progressSamplePositions)
        {
            if (!_talberel.IsConnected)
            {
                _talberel.Log(true, "Audio not sent: not connected to {0}", _talberel.Name);
                return;
            }
            lock (_lock)
            {
                Stop();
                int id = _playId;
                _thread = new Thread(() => stream(id, data, progressSamplePositions)) { IsBackground = true, Name = "Audio for " + _talberel.Name };
                _thread.Start();
            }
        }

        /// <summary>
        /// Stops the sound playing, if any, and waits until the board was told.
        /// </summary>
        public void Stop()
        {
            Thread t;
            lock (_lock)
            {
                _playId++;
                t = _thread;
            }
            if (t != null && t != Thread.CurrentThread)
                t.Join();
        }

        private void stream(int id, byte[] data, int[] progressSamplePositions)
        {
            OnStartPlaying?.Invoke();
            try
            {
                Stopwatch sw = Stopwatch.StartNew();
                for (int start = 0; start < data.Length && id == _playId; start += CHUNK)
                {
                    byte[] chunk = data.Skip(start).Take(CHUNK).Select(m => (byte)Math.Max(0, Math.Min(255, 128 + (m - 128) * Volume / 100))).ToArray();
                    _talberel.Request("audio " + Convert.ToBase64String(chunk));

                    // Sending runs one chunk ahead of the time the board needs to play it.
                    int wait = (int)(start * 1000L / AUDIO_SAMPLE_BITRATE - sw.ElapsedMilliseconds);
                    if (wait > 0)
                        Thread.Sleep(wait);
                    foreach (int position in progressSamplePositions.Where(m => m >= start && m < start + CHUNK))
                        OnPlayProgress?.Invoke(position);
                }
                int tail = (int)(data.Length * 1000L / AUDIO_SAMPLE_BITRATE - sw.ElapsedMilliseconds);
                if (tail > 0 && id == _playId)
                    Thread.Sleep(tail);
                _talberel.Request("audio-end");
            }
            catch (Exception ex)
            {
                _talberel.Log(true, "Audio stopped: {0}", ex.Message);
            }
            OnStopPlaying?.Invoke();
        }
    }
}
