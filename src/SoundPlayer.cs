// Stand-in for the phone's sound player: this host has no speaker, so a sound's data is taken to play and nothing is heard.
using System;
using ARC.Config.Sub;

namespace ARC
{
    /// <summary>
    /// Plays sound board clips on the phone, one at a time.
    /// </summary>
    public class SoundPlayer : IDisposable
    {
        private byte[] _playing;

        /// <summary>
        /// Starts a clip, replacing the one playing.
        /// </summary>
        public void Play(SoundBoardConfig sound)
        {
            _playing = sound.Contents;
        }

        public void Stop()
        {
            _playing = null;
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
