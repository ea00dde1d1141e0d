/*
 * Wraps the platform text-to-speech engine, either speaking aloud or rendering speech into 8-bit
 * audio bytes. The constructor creates the engine, and if that throws, the field stays null and
 * Say, SayWait, SayStop and SayToBytes return early. SayToBytes synthesizes into a temporary WAV
 * file and polls until the engine is idle. It then reads the 16-bit samples, pads them with
 * silence and passes them to Resample16BitTo8Bit. SayToStream wraps that result.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android.OS;
using Android.App;
using Android.Runtime;
using Android.Speech.Tts;
using Java.Util;
using System.Collections.Concurrent;
using System.IO;
using Android.Content;

namespace TALBEREL
{
	public class SpeechSynth : Java.Lang.Object, TextToSpeech.IOnInitListener
	{
		public delegate void OnAudioLevelEvent(int level);
		public delegate void OnPhraseRecognizedEvent(string text, float confidence);
		public event OnPhraseRecognizedEvent OnPhraseRecognized;

		private TALBEREL _talberel;
		/// <summary>
		/// Reported by IsListening and cleared by StopListening.
		/// </summary>
		private bool _listening = false;
		/// <summary>
		/// While true, _sre_SpeechRecognized drops recognitions instead of raising
		/// OnPhraseRecognized.
		/// </summary>
		private bool _paused = false;
		private TextToSpeech _textToSpeech;
		Java.Util.Locale _lang;

		// Making a whole lotta assuptions here. Hopefully 
		// we aren't forgetting something
		private struct WavHeader {
			public byte[] riffID;          // "RIFF"
			public uint size;              // File size - 8
			public byte[] wavID;           // "WAVE"
			public byte[] fmtID;           // "fmt "
			public uint fmtSize;           // PCM=16
			public ushort format;          // PCM=1
			public ushort channels;        // Mono=1 Stereo=2
			public uint sampleRate;
			public uint bytePerSec;        // bytes/sec=SampleRate*blockSize
			public ushort blockSize;       // blockSize=(bit*channel)/8
			public ushort bit;             // 8/16
			public byte[] dataID;          // "data"
			public uint dataSize;          // sampleSize*blockSize
			}    

		public void PauseListening()
		{
			_paused = true;
		}

		public void ResumeListening()
		{
			_paused = false;
		}
			
		protected internal SpeechSynth(TALBEREL talberel)
		{
			_talberel = talberel;

			try
			{
				// Passing this registers the object as the init listener, so the engine reports
				// its init status to OnInit.
				_textToSpeech = new TextToSpeech(global::Android.App.Application.Context, this);
				_lang = Locale.Default;
				_textToSpeech.SetLanguage(_lang);
			}
			catch (Exception e)
			{
				// If the TextToSpeech constructor threw, _textToSpeech is still null, and every
				// speaking method checks for that.
				_talberel.Log(false, "Unable to load text to speech synthesis: {0}", e);
			}
		}

		public bool IsListening
		{
			get { return _listening; }
		}

		public void Say(string msg)
		{
			if (_textToSpeech == null)
				return;

			// Flush drops anything still queued so msg starts at once; the call returns without
			// waiting, unlike SayWait.
			_textToSpeech.Speak(msg, QueueMode.Flush, null, null);
		}

		private byte[] Resample16BitTo8Bit(int[] inBuffer, int inputSampleRate, int outputSampleRate)
		{
			List<byte> tmpList = new List<byte>();
			// For example, 22050 Hz in and 8000 Hz out gives a step of 2.75625, so input indices
			// 0, 2, 5, 8 and so on are picked, rounding down with no filtering.
			double step = (double)inputSampleRate / outputSampleRate;

			int num = 0;
			while (true)
			{
				int index = (int)(num++ * step);

				if (index >= inBuffer.Length)
					break;

				// Shifting right by 8 keeps the signed high byte, -128..127, and adding 128 makes
				// it unsigned with 128 as silence: -32768 becomes 0, and 0 becomes 128.
				tmpList.Add((byte)((inBuffer[index] >> 8) + 128));
			}

			return tmpList.ToArray();
		}

		public byte[] SayToBytes(string msg)
		{
			// An empty array makes SayToStream return an empty stream.
			if (_textToSpeech == null)
				return new byte[] { };
				
			string root = Android.OS.Environment.ExternalStorageDirectory.Path;
			string ezBuilderDir = System.IO.Path.Combine(root, "EZ-Builder v2");
			string tmpDir = System.IO.Path.Combine(ezBuilderDir, "Tmp");
			// wavPath must name the same file that SynthesizeToFile writes below (tmpDir plus
			// wavName), because it is reopened for reading.
			string wavPath = System.IO.Path.Combine(tmpDir, "speakTmp.wav");
			string wavName = "speakTmp.wav";


			// Stupid work around for weird google issue
			// where when the synthesized file is created returns with no error
			// but actually hasn't finished yet. So SetDataSource throws an exception.
			// Known issue [1] and no resolution after > 10 years.
			// So, this is a work around [2].
			// [1] https://issuetracker.google.com/issues/36918124#comment33
			// [2] http://androiddev.ork映.com/kb/685263
			using (var file = new Java.IO.File(tmpDir, wavName))
			using (var javaString = new Java.Lang.String(msg)) 
			{
				_textToSpeech.SynthesizeToFile(javaString, null, file, null);
			}
			// The loop sleeps at least once before checking IsSpeaking, then blocks the caller in
			// 10 ms steps until synthesis ends.
			do
			{
				System.Threading.Thread.Sleep(10);
			}
			while (_textToSpeech.IsSpeaking);
			
			// Read the wav file that was just created into bytes and return an array of bytes
			// Header info - https://stackoverflow.com/a/10968218
			WavHeader header = new WavHeader();
			// The samples are held as ints so the 16-bit data and the silence padding share one
			// buffer. A padding value of 128 shifts to 0 and comes out as 128.
			List<int> tmpList = new List<int>();

			using (FileStream stream = new FileStream(wavPath, FileMode.Open, FileAccess.Read))
			using (BinaryReader reader = new BinaryReader(stream))
			{
				// The reads assume a 44-byte header laid out in file order, with a 16-byte fmt
				// chunk directly followed by the data chunk, all little-endian.
				header.riffID = reader.ReadBytes(4);
				header.size = reader.ReadUInt32();
				header.wavID = reader.ReadBytes(4);
				header.fmtID = reader.ReadBytes(4);
				header.fmtSize = reader.ReadUInt32();
				header.format = reader.ReadUInt16();
				header.channels = reader.ReadUInt16();
				header.sampleRate = reader.ReadUInt32();
				header.bytePerSec = reader.ReadUInt32();
				header.blockSize = reader.ReadUInt16();
				header.bit = reader.ReadUInt16();
				header.dataID = reader.ReadBytes(4);
				header.dataSize = reader.ReadUInt32();
				// dataSize / blockSize is the frame count, and one Int16 is read per frame. For
				// mono 16-bit (blockSize 2), a dataSize of 1000 gives 500 samples.
				for (int i = 0; i < header.dataSize / header.blockSize; i++)
					tmpList.Add(reader.ReadInt16());
			}

			// Append 4,000 XB128 to the end of the bytes from speech to have 
			// a smooth transition from speech playback to idle 128 playback
			for (int i = 0; i < 4000; i++)
				tmpList.Add(0x80);

			// Resample the 16 bit file to our sample rate and 8 bit
			byte[] buff = Resample16BitTo8Bit(tmpList.ToArray(), (int)header.sampleRate, EZBv4Sound.AUDIO_SAMPLE_BITRATE);
				
			return buff;
		}

		public MemoryStream SayToStream(string msg)
		{
			// The stream starts at position zero over the resampled bytes.
			return new MemoryStream(SayToBytes(msg));
		}

		public void SayWait(string msg)
		{
			if (_textToSpeech == null)
				return;

			// Lollipop and later use the four-argument Speak overload, and older versions use the
			// three-argument one.
			if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
				_textToSpeech.Speak(msg, QueueMode.Flush, null, null);
			else			
				_textToSpeech.Speak(msg, QueueMode.Flush, null);

			do
			{
				System.Threading.Thread.Sleep(10);
			}
			while (_textToSpeech.IsSpeaking);
		}

		public void SayStop()
		{
			if (_textToSpeech == null)
				return;

			// Stop ends the current utterance and clears the queue, which also lets a waiting
			// SayWait loop finish.
			_textToSpeech.Stop();
		}

		public void SetDictionaryOfPhrases(string[] phraseList)
		{
		}

		public void AppendDictionaryOfPhrases(string[] phraseList)
		{
		}
			
		public void ClearDictionary()
		{
		}
			
		public void SetDictionaryToAllLocale()
		{
		}

		public string ListenForSpeechCommand(int timeOutMilliseconds)
		{
			return string.Empty;
		}

		public bool StartListening()
		{
			return true;
		}

		public void StopListening()
		{
			_listening = false;
		}


		public int AudioLevel;

		/// <summary>
		/// Raises OnPhraseRecognized with empty text and confidence 1.0 unless paused; the null
		/// check skips the call when there are no subscribers.
		/// </summary>
		private void _sre_SpeechRecognized(object sender)
		{
			if (_paused)
				return;
			
			if (OnPhraseRecognized != null)
				OnPhraseRecognized(string.Empty, 1.0f);
		}

	    public void OnInit([GeneratedEnum] OperationResult status)
	    {
	    }

	    protected override void Dispose(bool disposing)
	    {
	        // The engine is shut down before the base class releases the Java object. This step is
	        // skipped when construction failed.
	        if (_textToSpeech != null)
	            _textToSpeech.Shutdown();
	        base.Dispose(disposing);
	    }
	}
}
