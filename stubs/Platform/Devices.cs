// Stand-in for the phone's speaker, microphone and accelerometer as Android gives them to apps (Android.Media, Android.Hardware), fed by the user's `mic` and `tilt` commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Host = Xamarin.Forms.Platform.Android.Host;

namespace Android.Media
{
    /// <summary>This host has no speaker: playing prints how many bytes the sound has.</summary>
    public class MediaPlayer : Java.Lang.Object
    {
        long _length;

        public void Reset() => _length = 0;

        /// <summary>A file that cannot be read throws, as on Android.</summary>
        public void SetDataSource(string path) => _length = new FileInfo(path).Length;

        public void Prepare()
        {
        }

        public void Start() => Host.Note("play " + _length + " bytes");

        public void Stop() => Host.Note("stop audio");

        public void Release()
        {
        }
    }

    public enum AudioSource
    {
        Mic = 1
    }

    public enum ChannelIn
    {
        Mono = 16
    }

    public enum Encoding
    {
        Pcm8bit = 3
    }

    /// <summary>
    /// The phone's microphone, in 8-bit unsigned mono (128 is silence). It hears the WAV file the
    /// user named (`mic file.wav`), all of it at the first reads, converted to the recorder's rate,
    /// and then nothing more; with no file named it hears silence as long as the recording lasts.
    /// </summary>
    public class AudioRecord : Java.Lang.Object
    {
        static (byte[] Samples, int Rate) s_heard;
        readonly int _rate;
        byte[] _heard;
        int _position;
        volatile bool _recording;

        public AudioRecord(AudioSource audioSource, int sampleRateInHz, ChannelIn channelConfig, Encoding audioFormat, int bufferSizeInBytes)
        {
            _rate = sampleRateInHz;
        }

        /// <summary>100 ms of sound.</summary>
        public static int GetMinBufferSize(int sampleRateInHz, ChannelIn channelConfig, Encoding audioFormat) => sampleRateInHz / 10;

        public void StartRecording()
        {
            var (samples, rate) = s_heard;
            _heard = samples == null ? null : new byte[samples.Length * (long)_rate / rate];
            for (int i = 0; _heard != null && i < _heard.Length; i++)
                _heard[i] = samples[i * (long)rate / _rate];
            _position = 0;
            _recording = true;
        }

        /// <summary>Answers the bytes read, 0 when there is nothing more to hear.</summary>
        public int Read(byte[] audioData, int offsetInBytes, int sizeInBytes)
        {
            if (_heard != null)
            {
                int n = Math.Min(sizeInBytes, _heard.Length - _position);
                Array.Copy(_heard, _position, audioData, offsetInBytes, n);
                _position += n;
                return n;
            }
            if (!_recording)
                return 0;
            Thread.Sleep(sizeInBytes * 1000 / _rate);
            Array.Fill(audioData, (byte)128, offsetInBytes, sizeInBytes);
            return sizeInBytes;
        }

        public void Stop() => _recording = false;

        public void Release()
        {
        }

        /// <summary>
        /// `mic file.wav`: the sound the microphone hears from now on, from a PCM WAV file of 8- or
        /// 16-bit samples (of several channels, the first); `mic` alone: silence. Answers why the
        /// file cannot be heard, or null.
        /// </summary>
        internal static string Hear(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                s_heard = default;
                return null;
            }
            byte[] wav;
            try
            {
                wav = File.ReadAllBytes(path);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return e.Message;
            }
            int format = 0, channels = 0, rate = 0, bits = 0;
            for (int i = 12, length; i + 8 <= wav.Length && wav[0] == 'R' && wav[8] == 'W'; i += 8 + length + (length & 1))
            {
                string id = System.Text.Encoding.ASCII.GetString(wav, i, 4);
                length = (int)Math.Min(BitConverter.ToUInt32(wav, i + 4), (uint)(wav.Length - i - 8));
                if (id == "fmt " && length >= 16)
                {
                    format = BitConverter.ToInt16(wav, i + 8);
                    channels = BitConverter.ToInt16(wav, i + 10);
                    rate = BitConverter.ToInt32(wav, i + 12);
                    bits = BitConverter.ToInt16(wav, i + 22);
                }
                else if (id == "data" && format == 1 && channels > 0 && rate > 0 && (bits == 8 || bits == 16))
                {
                    int block = channels * bits / 8;
                    var samples = new byte[length / block];
                    for (int s = 0; s < samples.Length; s++)
                        samples[s] = bits == 8 ? wav[i + 8 + s * block] : (byte)(wav[i + 9 + s * block] + 128);
                    s_heard = (samples, rate);
                    return null;
                }
            }
            return "not a WAV file of 8- or 16-bit PCM: " + path;
        }
    }
}

namespace Android.Hardware
{
    public enum SensorType
    {
        Accelerometer = 1
    }

    public enum SensorDelay
    {
        Ui = 2
    }

    public class Sensor : Java.Lang.Object
    {
    }

    public class SensorEvent : Java.Lang.Object
    {
        internal SensorEvent(float[] values)
        {
            Values = values;
        }

        public IList<float> Values { get; }
    }

    public interface ISensorEventListener
    {
        void OnSensorChanged(SensorEvent e);
    }

    /// <summary>
    /// The phone's accelerometer: the pull of gravity along the phone's x, y and z axes in m/s².
    /// The phone lies flat until the user tilts it (`tilt x y`, the pull along x and y in g,
    /// -1..1); each listener hears the reading when it registers and at each change, on the UI
    /// thread.
    /// </summary>
    public class SensorManager : Java.Lang.Object
    {
        public const float GravityEarth = 9.80665f;
        static readonly List<ISensorEventListener> s_listeners = new List<ISensorEventListener>();
        static float[] s_values = { 0, 0, GravityEarth };

        public Sensor GetDefaultSensor(SensorType type) => new Sensor();

        public bool RegisterListener(ISensorEventListener listener, Sensor sensor, SensorDelay rateUs)
        {
            lock (s_listeners)
                s_listeners.Add(listener);
            var values = s_values;
            Host.Post(() => listener.OnSensorChanged(new SensorEvent(values)));
            return true;
        }

        public void UnregisterListener(ISensorEventListener listener)
        {
            lock (s_listeners)
                s_listeners.Remove(listener);
        }

        internal static void Tilt(float x, float y)
        {
            var values = s_values = new[] { x * GravityEarth, y * GravityEarth, (float)Math.Sqrt(Math.Max(0, 1 - x * x - y * y)) * GravityEarth };
            lock (s_listeners)
                foreach (var listener in s_listeners)
                    Host.Post(() => listener.OnSensorChanged(new SensorEvent(values)));
        }
    }
}
