using System;
using System.IO;
using Android.Media;
using ARC.Config.Sub;

namespace ARC
{
    /// <summary>
    /// Plays sound board clips and audio files on the phone's speaker through Android's media
    /// player, one at a time.
    /// </summary>
    public class SoundPlayer : IDisposable
    {
        private readonly MediaPlayer _player = new MediaPlayer();

        /// <summary>
        /// Starts a clip, replacing the one playing. The media player plays files, so the clip's
        /// bytes are written to one in the app's temporary folder first.
        /// </summary>
        public void Play(SoundBoardConfig sound)
        {
            string path = Path.Combine(Path.GetTempPath(), "SoundPlayer.clip");
            File.WriteAllBytes(path, sound.Contents);
            Play(path);
        }

        public void Play(string filename)
        {
            _player.Reset();
            _player.SetDataSource(filename);
            _player.Prepare();
            _player.Start();
        }

        public void Stop()
        {
            _player.Stop();
        }

        public void Dispose()
        {
            _player.Release();
        }
    }
}
