/*
 * Slider tied to one servo port on the first entry of TALBERELManager.EZBs. Assigning ServoPort
 * reads that port's current position, clamps it into the slider range and shows it. Each later
 * value change writes the slider value, truncated to int, back as the port's position.
 */
using TALBEREL;
using System;
using Xamarin.Forms;

namespace ARC.Forms.UC
{
    public class UCServoSlide : Slider, IDisposable
    {
        public string Name = "";
        private Servo.ServoPortEnum _servoPort = Servo.ServoPortEnum.NA;
        private bool _disposed = false;

        public UCServoSlide(string name, int min, int max)
        {
            this.Name = name;
            // Maximum is set before Minimum because a Xamarin.Forms Slider rejects a Minimum above
            // its Maximum, and the default Maximum is 1.
            this.Maximum = max;
            this.Minimum = min;
            this.ValueChanged += UCServoSlide_ValueChanged;
        }

        public void Dispose()
        {
            Dispose(true);
        }
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!_disposed)
                {
                    // Unhooking the handler stops a disposed slider from moving the servo.
                    this.ValueChanged -= UCServoSlide_ValueChanged; 
                    _disposed = true;
                }
            }
            GC.SuppressFinalize(this);
        }

        public Servo.ServoPortEnum  ServoPort
        {
            get { return _servoPort; }
            set { 
                _servoPort = value;
                int pos = TALBERELManager.EZBs[0].Servo.GetServoPosition(_servoPort);
                if (pos < this.Minimum)
                    pos = (int)this.Minimum;
                if (pos > this.Maximum)
                    pos = (int)this.Maximum;
                // If this changes Value, ValueChanged at once writes the clamped position back to
                // the port.
                this.Value = pos;
            }
        }

        private void UCServoSlide_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            TALBERELManager.EZBs[0].Servo.SetServoPosition(_servoPort, (int)this.Value);
        }

    }
}
