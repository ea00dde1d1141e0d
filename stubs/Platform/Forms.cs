// Stand-in for the Xamarin.Forms Android platform's start-up (Forms.Init, ExportRenderer) with headless platform services.
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Bundle = Android.OS.Bundle;
using Resources = Android.Content.Res.Resources;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        static bool s_initialized;

        /// <summary>
        /// Starts the UI thread and hands Xamarin.Forms this host's services; renderers are
        /// registered from every [assembly: ExportRenderer] of the loaded assemblies.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            if (s_initialized)
                return;
            s_initialized = true;
            Host.Start();
            Device.PlatformServices = new HeadlessPlatformServices();
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, HeadlessSystemResources>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    sealed class HeadlessPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !Host.IsMainThread;
        /// <summary>
        /// Always light, where Xamarin.Forms on Android follows the phone's dark or light mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => Host.Post(action);

        public Ticker CreateTicker() => new HeadlessTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        /// <summary>Android's font sizes for the named sizes.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Body => 16,
            NamedSize.Caption => 12,
            NamedSize.Header => 96,
            NamedSize.Subtitle => 16,
            NamedSize.Title => 24,
            _ => 14
        };

        public Color GetNamedColor(string name) => Color.Default;

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => HeadlessScreen.Measure(view, widthConstraint, heightConstraint);

        /// <summary>
        /// Fails every request, where Xamarin.Forms on Android fetches the address over the
        /// network.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromException<Stream>(new NotSupportedException("This host does not reach the network: " + uri));

        /// <summary>
        /// Throws, where Xamarin.Forms on Android returns the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("This host has no isolated storage.");

        /// <summary>Android opens the address in another app; the host prints the intent.</summary>
        public void OpenUriAction(Uri uri) => Host.Note("start activity " + new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(uri.ToString())));

        public void QuitApplication() => Environment.Exit(0);

        /// <summary>Runs the callback on the UI thread every interval while it answers true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Host.Post(() =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    timer.Dispose();
            }), null, interval, Timeout.InfiniteTimeSpan);
        }
    }

    /// <summary>Drives Forms animations: a frame every 16 ms on the UI thread while any runs.</summary>
    sealed class HeadlessTicker : Ticker
    {
        Timer _timer;
        int _posted;

        protected override void EnableTimer()
        {
            Host.Animating = true;
            _timer = new Timer(_ =>
            {
                if (Interlocked.Exchange(ref _posted, 1) == 0)
                    Host.Post(() =>
                    {
                        _posted = 0;
                        SendSignals();
                    });
            }, null, 16, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
            Host.Animating = false;
        }
    }

    sealed class HeadlessDeviceInfo : DeviceInfo
    {
        static global::Android.Util.DisplayMetrics Metrics => Resources.Screen.DisplayMetrics;

        public HeadlessDeviceInfo()
        {
            // Fixed at landscape and never changed, where Xamarin.Forms on Android follows the
            // device's rotation.
            CurrentOrientation = DeviceOrientation.Landscape;
        }

        public override Size PixelScreenSize => new Size(Metrics.WidthPixels, Metrics.HeightPixels);
        public override Size ScaledScreenSize => new Size(Metrics.WidthPixels / Metrics.Density, Metrics.HeightPixels / Metrics.Density);
        public override double ScalingFactor => Metrics.Density;
    }

    sealed class HeadlessSystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// Empty, where Xamarin.Forms on Android fills the dictionary with its built-in text
        /// styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
