using System.Resources;

namespace ARC.Scripting
{
    /// <summary>
    /// Play and Stop currently do nothing.
    /// </summary>
    class AudioPlayer
    {

        private static SoundPlayer _sp;

        public static void Play(string filename)
        {
        }

        public static void Stop()
        {
        }

    }
}
