using Android.App;
using Android.Content;
using Android.Hardware;

namespace ARC
{
    /// <summary>
    /// Tilt of the phone on its two axes, read by FormWii every 100 ms: the pull of gravity along
    /// each axis from the accelerometer, in g (-1..1, 0 lying flat).
    /// </summary>
    public class Accel : Java.Lang.Object, ISensorEventListener
    {
        private SensorManager _sensorManager;

        public decimal X { get; private set; }
        public decimal Y { get; private set; }

        public void Start()
        {
            _sensorManager = (SensorManager)Application.Context.GetSystemService(Context.SensorService);
            _sensorManager.RegisterListener(this, _sensorManager.GetDefaultSensor(SensorType.Accelerometer), SensorDelay.Ui);
        }

        public void OnSensorChanged(SensorEvent e)
        {
            X = (decimal)(e.Values[0] / SensorManager.GravityEarth);
            Y = (decimal)(e.Values[1] / SensorManager.GravityEarth);
        }

        protected override void Dispose(bool disposing)
        {
            _sensorManager.UnregisterListener(this);
            base.Dispose(disposing);
        }
    }
}
