/*
 * Runs as the Android launcher activity, locked to landscape. On creation it stores itself in a
 * static field, requests missing runtime permissions, initializes Xamarin.Forms, and makes the
 * window fullscreen with the screen kept on. It then writes the screen sizes and the package
 * version into static fields of the main menu form, initializes a manager and loads the Forms
 * application. The back button is swallowed.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Webkit;
using Java.Lang;
using Xamarin.Forms;

namespace SharedForms.Android
{
    [Activity(Label = "ARC", MainLauncher = true, ScreenOrientation = ScreenOrientation.Landscape)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsApplicationActivity
    {
        /// <summary>
        /// Assigned first thing in OnCreate, so it stays null until an activity is created, and a
        /// later creation overwrites it.
        /// </summary>
        public static MainActivity Instance;

        public override void OnBackPressed()
        {
            // The base is never called, so pressing back neither closes nor leaves this activity.
            return;
        }

        private void CheckAppPermissions()
        {
            // Below API level 23, permissions are granted at install time, so nothing is requested
            // here.
            if ((int)Build.VERSION.SdkInt < 23)
            {
                return;
            }
            else
            {

                // Missing permissions are collected and requested together in one request; with
                // the two storage permissions, any one not granted adds both.
                var requested = new System.Collections.Generic.List<string>();
                if (PackageManager.CheckPermission(Manifest.Permission.ReadExternalStorage, PackageName) != Permission.Granted || PackageManager.CheckPermission(Manifest.Permission.WriteExternalStorage, PackageName) != Permission.Granted)
                {
                    requested.AddRange(new string[] { Manifest.Permission.ReadExternalStorage, Manifest.Permission.WriteExternalStorage });
                }

                if (PackageManager.CheckPermission(Manifest.Permission.RecordAudio, PackageName) != Permission.Granted)
                {
                    requested.Add(Manifest.Permission.RecordAudio);
                }
                if (PackageManager.CheckPermission(Manifest.Permission.AccessNetworkState, PackageName) != Permission.Granted)
                {
                    requested.Add(Manifest.Permission.AccessNetworkState);
                }
                if (PackageManager.CheckPermission(Manifest.Permission.AccessWifiState, PackageName) != Permission.Granted)
                {
                    requested.Add(Manifest.Permission.AccessWifiState);
                }
                if (PackageManager.CheckPermission(Manifest.Permission.AccessFineLocation, PackageName) != Permission.Granted)
                {
                    requested.Add(Manifest.Permission.AccessFineLocation);
                }
                if (PackageManager.CheckPermission(Manifest.Permission.ChangeWifiState, PackageName) != Permission.Granted)
                {
                    requested.Add(Manifest.Permission.ChangeWifiState);
                }
                if (requested.Count > 0)
                {
                    // The request is asynchronous with request code 1, so OnCreate continues
                    // before the user answers.
                    RequestPermissions(requested.ToArray(), 1);
                }

                return;
            }
        }


        protected override void OnCreate(Bundle bundle)
        {
            Instance = this;
            base.OnCreate(bundle);

            // Runs before Forms init and does not wait for the answer, so the app loads whether or
            // not permissions are granted.
            CheckAppPermissions();

            

            Xamarin.Forms.Forms.Init(this, bundle);

            var metrics = Resources.DisplayMetrics;
            ActionBar.Hide();
            // Using the same value as flag and mask sets only KeepScreenOn and leaves other window
            // flags unchanged.
            Window.SetFlags(global::Android.Views.WindowManagerFlags.KeepScreenOn, global::Android.Views.WindowManagerFlags.KeepScreenOn);
            Window.AddFlags(global::Android.Views.WindowManagerFlags.Fullscreen);
            Window.ClearFlags(global::Android.Views.WindowManagerFlags.ForceNotFullscreen);

            // Size in density-independent units: for example, 1920x1080 pixels at density 2 gives
            // 960x540.
            ARC.Forms.FormMainMenu._SCREEN_SIZE = new Size(metrics.WidthPixels / metrics.Density, metrics.HeightPixels / metrics.Density);

            // Raw pixel size kept alongside; in the same example, 1920x1080.
            ARC.Forms.FormMainMenu._SCREEN_SIZE_ORIGINAL = new Size(metrics.WidthPixels, metrics.HeightPixels);
            ARC.Forms.FormMainMenu._VERSION = this.PackageManager.GetPackageInfo(PackageName, 0).VersionName;
            ARC.TALBERELManager.Initalize();
            LoadApplication(new ARC.App());
        }
    }
}
