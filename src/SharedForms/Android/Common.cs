using Android.App;
using Android.Content;
using Android.Net.Wifi;

namespace SharedForms.Android
{
    /// <summary>
    /// Phone services the shared forms ask for.
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// The name of the WiFi network the phone is on, as the WiFi service reports it without the
        /// quotes Android puts around it; "&lt;unknown ssid&gt;" when it knows none.
        /// </summary>
        public static string GetCurrentWiFiSSID()
        {
            var wifi = (WifiManager)Application.Context.GetSystemService(Context.WifiService);
            return wifi.ConnectionInfo.SSID.Trim('"');
        }
    }
}
