using Android.App;
using Android.Content;
using Android.OS;

namespace ARC
{
    public static class Vibrate
    {
        /// <summary>
        /// Buzzes the phone for the given time through its vibrator service.
        /// </summary>
        public static void Vibration(int milliseconds)
        {
            var vibrator = (Vibrator)Application.Context.GetSystemService(Context.VibratorService);
            vibrator.Vibrate(milliseconds);
        }
    }
}
