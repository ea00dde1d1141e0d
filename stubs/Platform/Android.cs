// Stand-in for the Mono.Android (Android.*) members the app calls, answered by this headless host.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Host = Xamarin.Forms.Platform.Android.Host;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string AccessNetworkState = "android.permission.ACCESS_NETWORK_STATE";
            public const string AccessWifiState = "android.permission.ACCESS_WIFI_STATE";
            public const string ChangeWifiState = "android.permission.CHANGE_WIFI_STATE";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string RecordAudio = "android.permission.RECORD_AUDIO";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public class ActionBar : Java.Lang.Object
    {
        public bool IsShowing { get; private set; } = true;

        public void Hide() => IsShowing = false;
    }

    public class Activity : Context
    {
        public ActionBar ActionBar { get; } = new ActionBar();
        public Window Window { get; } = new Window();
        public PackageManager PackageManager => new PackageManager(GetType().Assembly);
        /// <summary>
        /// Here the package name is the lower-cased name of the activity's assembly; Android reads
        /// it from the app's manifest.
        /// </summary>
        public string PackageName => GetType().Assembly.GetName().Name.ToLowerInvariant();

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        public virtual void OnBackPressed()
        {
        }

        /// <summary>Other apps (settings, browser) are not here: the host prints the intent.</summary>
        public void StartActivity(Intent intent) => Host.Note("start activity " + intent);

        /// <summary>Never needed: this host grants every permission.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
        }

        /// <summary>What Android does to a new activity: create it, then start it.</summary>
        internal void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
            OnStart();
        }
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }
}

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string VibratorService = "vibrator";
        public const string WifiService = "wifi";
        public const string SensorService = "sensor";

        public Resources Resources => Resources.Screen;

        public Java.Lang.Object GetSystemService(string name) => name switch
        {
            VibratorService => new Vibrator(),
            WifiService => new Android.Net.Wifi.WifiManager(),
            SensorService => new Android.Hardware.SensorManager(),
            _ => null
        };
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri) : this(action)
        {
            Data = uri;
        }

        public string Action { get; }
        public Android.Net.Uri Data { get; }

        public override string ToString() => "Intent { act=" + Action + (Data == null ? "" : " dat=" + Data) + " }";
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public enum ScreenOrientation
    {
        Landscape = 0,
        Portrait = 1
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName;
    }

    public class PackageManager : Java.Lang.Object
    {
        readonly System.Reflection.Assembly _package;

        internal PackageManager(System.Reflection.Assembly package)
        {
            _package = package;
        }

        /// <summary>This host grants every permission.</summary>
        public Permission CheckPermission(string permName, string packageName) => Permission.Granted;

        /// <summary>The version name is the app assembly's version.</summary>
        public PackageInfo GetPackageInfo(string packageName, int flags) => new PackageInfo { VersionName = _package.GetName().Version.ToString(3) };
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        /// <summary>The screen this host shows: 1920x1080 pixels at density 2, in landscape.</summary>
        internal static readonly Resources Screen = new Resources();

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { WidthPixels = 1920, HeightPixels = 1080, Density = 2f, ScaledDensity = 2f };
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels;
        public int HeightPixels;
        public float Density;
        public float ScaledDensity;
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public static Color Green => Rgb(0, 255, 0);
        public static Color Yellow => Rgb(255, 255, 0);

        public static Color Rgb(int r, int g, int b) => new Color((byte)r, (byte)g, (byte)b, 255);
    }

    public sealed class Bitmap : Java.Lang.Object
    {
        internal Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// Reads the picture's size from its PNG, JPEG, GIF or BMP header; null when the data is none
        /// of these, as Android answers for data it cannot decode.
        /// </summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            var d = new ArraySegment<byte>(data, offset, length);
            int be(int i) => d[i] << 8 | d[i + 1];
            int le(int i) => d[i] | d[i + 1] << 8;
            if (d.Count >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
                return new Bitmap(be(18), be(22));
            if (d.Count >= 10 && d[0] == 'G' && d[1] == 'I' && d[2] == 'F')
                return new Bitmap(le(6), le(8));
            if (d.Count >= 26 && d[0] == 'B' && d[1] == 'M')
                return new Bitmap(le(18), Math.Abs((short)le(22)));
            if (d.Count < 4 || d[0] != 0xFF || d[1] != 0xD8)
                return null;
            // JPEG: walk the segments to the frame header (SOF0..SOF15, not DHT, JPG or DAC).
            for (int i = 2; i + 9 < d.Count && d[i] == 0xFF; i += 2 + be(i + 2))
            {
                byte m = d[i + 1];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                    return new Bitmap(be(i + 7), be(i + 5));
            }
            return null;
        }
    }

    /// <summary>A headless canvas: the sizes are real, the drawing leaves no pixels.</summary>
    public class Canvas : Java.Lang.Object
    {
        internal Canvas(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint)
        {
        }

        public void DrawLines(float[] pts, Paint paint)
        {
        }

        public void DrawRect(float left, float top, float right, float bottom, Paint paint)
        {
        }

        public void DrawRect(Rect r, Paint paint)
        {
        }
    }

    public class Paint : Java.Lang.Object
    {
        public Color Color { get; set; }
        public bool AntiAlias { get; set; }
        public float StrokeWidth { get; set; }
    }

    public class Rect : Java.Lang.Object
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public Rect()
        {
        }

        public Rect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Width() => Right - Left;
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string _uri;

        Uri(string uri)
        {
            _uri = uri;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => _uri;
    }
}

namespace Android.Net.Wifi
{
    public class WifiManager : Java.Lang.Object
    {
        public WifiInfo ConnectionInfo { get; } = new WifiInfo();
    }

    public class WifiInfo : Java.Lang.Object
    {
        /// <summary>This host has no WiFi: the name Android reports when it knows none.</summary>
        public string SSID => "<unknown ssid>";
    }
}

namespace Android.OS
{
    public static class Build
    {
        public static class VERSION
        {
            /// <summary>Android 13, the level Xamarin.Forms 5 targets.</summary>
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)33;
        }
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21
    }

    public sealed class Bundle : Java.Lang.Object
    {
    }

    public static class Environment
    {
        /// <summary>The phone's shared storage is the user's home folder here.</summary>
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile));
    }

    public class Vibrator : Java.Lang.Object
    {
        /// <summary>
        /// Nothing vibrates: the host only prints the duration.
        /// </summary>
        public void Vibrate(long milliseconds) => Host.Note("vibrate " + milliseconds + " ms");
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionWifiSettings = "android.settings.WIFI_SETTINGS";
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.Speech.Tts
{
    public enum OperationResult
    {
        Error = -1,
        Success = 0
    }

    public enum QueueMode
    {
        Flush = 0,
        Add = 1
    }

    /// <summary>
    /// This host has no voice: speaking prints the text, and a file synthesised from text is a
    /// 16-bit mono WAV of silence lasting about 60 ms per character.
    /// </summary>
    public class TextToSpeech : Java.Lang.Object
    {
        const int SampleRate = 22050;

        public interface IOnInitListener
        {
            void OnInit([Android.Runtime.GeneratedEnum] OperationResult status);
        }

        public TextToSpeech(Context context, IOnInitListener listener)
        {
            // The engine always starts here, and the listener is told Success once the posted call
            // runs, where Android may report Error.
            Host.Post(() => listener?.OnInit(OperationResult.Success));
        }

        public bool IsSpeaking => false;

        /// <summary>
        /// 0 is Android's LANG_AVAILABLE. Every locale gets it here, even one that Android would
        /// report as missing or not supported.
        /// </summary>
        public int SetLanguage(Java.Util.Locale loc) => 0;

        public OperationResult Speak(string text, QueueMode queueMode, IDictionary<string, string> @params)
        {
            Host.Note("say " + text);
            return OperationResult.Success;
        }

        /// <summary>
        /// The bundle, the utterance id and the queue mode are dropped: the text is printed at
        /// once, with no queue and no utterance progress, unlike Android.
        /// </summary>
        public OperationResult Speak(string text, QueueMode queueMode, Bundle @params, string utteranceId) => Speak(text, queueMode, (IDictionary<string, string>)null);

        public OperationResult SynthesizeToFile(Java.Lang.ICharSequence text, Bundle @params, Java.IO.File file, string utteranceId)
        {
            // The file is complete before this returns, whereas Android only queues the request
            // and writes the file later. For example, 10 characters give 10 * 22050 * 6 / 100 =
            // 13230 samples, which is 26460 data bytes.
            int samples = text.ToString().Length * SampleRate * 6 / 100;
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file.Path));
            using (var w = new BinaryWriter(System.IO.File.Create(file.Path)))
            {
                w.Write("RIFF"u8);
                w.Write(36 + samples * 2);
                w.Write("WAVEfmt "u8);
                w.Write(16);
                w.Write((short)1);
                w.Write((short)1);
                w.Write(SampleRate);
                w.Write(SampleRate * 2);
                w.Write((short)2);
                w.Write((short)16);
                w.Write("data"u8);
                w.Write(samples * 2);
                w.Write(new byte[samples * 2]);
            }
            return OperationResult.Success;
        }

        public void Shutdown()
        {
        }

        public OperationResult Stop()
        {
            Host.Note("say stop");
            return OperationResult.Success;
        }
    }
}

namespace Android.Views
{
    public enum GravityFlags
    {
        Center = 17
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 0x80,
        Fullscreen = 0x400,
        ForceNotFullscreen = 0x800
    }

    public interface IViewParent
    {
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        readonly float _x, _y;

        internal MotionEvent(MotionEventActions action, float x, float y, float rawX, float rawY)
        {
            Action = action;
            _x = x;
            _y = y;
            RawX = rawX;
            RawY = rawY;
        }

        public MotionEventActions Action { get; }
        public float RawX { get; }
        public float RawY { get; }

        public float GetX() => _x;
        public float GetY() => _y;
    }

    public class View : Java.Lang.Object
    {
        bool _willNotDraw;
        bool _drawPosted;

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public Resources Resources => Resources.Screen;
        public IViewParent Parent { get; internal set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        internal Color BackgroundColor { get; private set; }

        public event EventHandler<TouchEventArgs> Touch;

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public virtual void Draw(Canvas canvas) => OnDraw(canvas);

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
        }

        public void SetBackgroundColor(Color color) => BackgroundColor = color;

        public void SetWillNotDraw(bool willNotDraw) => _willNotDraw = willNotDraw;

        /// <summary>Asks for a redraw, which runs on the UI thread as Android's next frame would.</summary>
        public void Invalidate()
        {
            if (_willNotDraw || _drawPosted)
                return;
            _drawPosted = true;
            Host.Post(() =>
            {
                _drawPosted = false;
                Draw(new Canvas(Width, Height));
            });
        }

        public bool DispatchTouchEvent(MotionEvent e)
        {
            var args = new TouchEventArgs(true, e);
            if (Touch == null)
                return false;
            Touch(this, args);
            return args.Handled;
        }

        /// <summary>The layout pass: gives the view its size in pixels.</summary>
        internal virtual void SetSize(int w, int h)
        {
            if (w == Width && h == Height)
                return;
            int oldw = Width, oldh = Height;
            Width = w;
            Height = h;
            OnSizeChanged(w, h, oldw, oldh);
            Invalidate();
        }
    }

    public class ViewGroup : View, IViewParent
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
            SetWillNotDraw(true);
        }

        internal bool DisallowIntercept { get; private set; }

        public void AddView(View child)
        {
            _children.Add(child);
            child.Parent = this;
            // Each child takes the group's whole size whatever its layout parameters, and keeps
            // following it through SetSize; Android measures children by their layout parameters.
            child.SetSize(Width, Height);
        }

        public void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
        {
            DisallowIntercept = disallowIntercept;
            Parent?.RequestDisallowInterceptTouchEvent(disallowIntercept);
        }

        internal override void SetSize(int w, int h)
        {
            base.SetSize(w, h);
            foreach (var child in _children)
                child.SetSize(w, h);
        }
    }

    public class Window : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; private set; }

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;

        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
    }
}

namespace Android.Widget
{
    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        internal Bitmap Bitmap { get; private set; }

        public sealed class ScaleType : Java.Lang.Object
        {
            public static ScaleType FitXy { get; } = new ScaleType();
        }

        /// <summary>
        /// The body is empty, so the scale type is not kept, unlike Android's ImageView, which
        /// stores it and scales the image by it.
        /// </summary>
        public void SetScaleType(ScaleType scaleType)
        {
        }

        public void SetImageBitmap(Bitmap bm) => Bitmap = bm;
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; }
        public GravityFlags Gravity { get; set; }
        public float TextSize { get; set; }
        internal Color TextColor { get; private set; }

        public void SetTextColor(Color color) => TextColor = color;
    }
}
