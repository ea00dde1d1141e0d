/*
 * Exposes sound functions to scripts: connection checks, audio file playback, speech, volume and
 * single music notes. Each call is forwarded to AudioPlayer or to an entry in
 * TALBERELManager.EZBs, and overloads without an index use entry 0. Speech meant for a chosen
 * entry is synthesized by entry 0's SpeechSynth into a memory stream and then played through the
 * chosen entry's SoundV4, so both entries must exist.
 */
using ARC.Scripting.EZScript;
using TALBEREL;
using System.IO;
using System.Reflection;

namespace ARC.Scripting.JavaScript.Helpers
{
    [ObfuscationAttribute(Exclude = true, ApplyToMembers = true)]
    internal class Audio : DynamicCommandTemplate
    {
        #region constructor
        public Audio(JavascriptEngine engine) : base(engine, "Audio", "Audio methods") { }
        #endregion

        #region Dispose
        protected override void DisposeOverride() { }
        #endregion

        public bool IsConnected()
        {
            // Index 0 is the default entry for every overload in this class that omits
            // talberelIndex.
            return IsConnected(0);
        }
        public bool IsConnected(int talberelIndex)
        {
            return TALBERELManager.EZBs[talberelIndex].IsConnected;
        }

        public void PlayAudioFile(string filename)
        {
            AudioPlayer.Play(filename);
        }

        public void StopAudioFile()
        {
            AudioPlayer.Stop();
        }

        public void Say(string txt)
        {
            TALBERELManager.EZBs[0].SpeechSynth.Say(txt);
        }

        public void SayWait(string txt)
        {
            TALBERELManager.EZBs[0].SpeechSynth.SayWait(txt);
        }

        public void SayTALBEREL(string txt, int talberelIndex)
        {
            // Text is synthesized on entry 0 whatever talberelIndex is, and only playback goes to
            // the chosen entry. The stream is disposed when the using block ends.
            using (MemoryStream ms = TALBERELManager.EZBs[0].SpeechSynth.SayToStream(txt))
            {
                TALBERELManager.EZBs[talberelIndex].SoundV4.PlayData(ms);
            }
        }

        public void SayTALBEREL(string txt)
        {
            SayTALBEREL(txt, 0);
        }

        public void SayTALBERELWait(string txt, int talberelIndex)
        {
            using (MemoryStream ms = TALBERELManager.EZBs[0].SpeechSynth.SayToStream(txt))
            {
                TALBERELManager.EZBs[talberelIndex].SoundV4.PlayDataWait(ms);
            }
        }

        public void SayTALBERELWait(string txt)
        {
            SayTALBERELWait(txt, 0);
        }

        public void Stop()
        {
            Stop(0);
        }


        public void Stop(int talberelIndex)
        {
            // Speech is stopped on entry 0, where every synthesis in this class runs, and then
            // sound output on the given entry, covering both the Say and the SayTALBEREL paths.
            TALBERELManager.EZBs[0].SpeechSynth.SayStop();
            TALBERELManager.EZBs[talberelIndex].SoundV4.Stop();
        }

        public decimal GetVolume()
        {
            return GetVolume(0);
            
        }

        public decimal GetVolume(int talberelIndex)
        {
            return TALBERELManager.EZBs[talberelIndex].SoundV4.Volume;
        }

        public void SetVolume(int volume)
        {
            SetVolume(volume, 0);
        }

        public void SetVolume(int volume, int talberelIndex)
        {
            // The int volume is assigned to SoundV4.Volume, which GetVolume reads back as a
            // decimal.
            TALBERELManager.EZBs[talberelIndex].SoundV4.Volume = volume;
        }

        public void SpeakVolume(int volume)
        {
        }

        public void SoundNote(string note, int length)
        {
            // Plays on entry 0 with whatever SignalType that synth already holds. The note string
            // is converted by Helper.GetMusicNote.
            TALBERELManager.EZBs[0].MusicSynth.PlayNote(Helper.GetMusicNote(note), length);
        }

        public void SoundNote(string note, int length, int signalType)
        {
            SoundNote(note, length, signalType, 0);
        }

        public void SoundNote(string note, int length, int signalType, int talberelIndex)
        {
            // The signal type is stored on the synth before the note plays. It persists for later
            // notes on that entry, including the two-argument SoundNote, which never sets it.
            TALBERELManager.EZBs[talberelIndex].MusicSynth.SignalType = Helper.GetMusicSignalType(signalType);
            TALBERELManager.EZBs[talberelIndex].MusicSynth.PlayNote(Helper.GetMusicNote(note), length);
        }
    }
}
