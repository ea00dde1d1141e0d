// Stand-in for the phone's accelerometer, a device this host does not have: once started it reads a phone lying still and flat (X and Y 0).
using System;

namespace ARC
{
    /// <summary>
    /// Tilt of the phone on its two axes, read by FormWii every 100 ms.
    /// </summary>
    public class Accel : IDisposable
    {
        public decimal X { get; private set; }
        public decimal Y { get; private set; }

        public void Start()
        {
            X = 0;
            Y = 0;
        }

        public void Dispose()
        {
        }
    }
}
