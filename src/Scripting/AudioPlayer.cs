using System.Resources;

namespace ARC.Scripting
{
    /// <summary>
    /// Plays audio files for scripts on the phone's speaker.
    /// </summary>
    class AudioPlayer
    {

        private static SoundPlayer _sp = new SoundPlayer();

        public static void Play(string filename)
        {
            _sp.Play(filename);
        }

        public static void Stop()
        {
            _sp.Stop();
        }

    }
}
