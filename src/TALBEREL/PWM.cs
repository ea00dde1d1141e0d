using System;
using System.Linq;
using TALBEREL.Classes;

namespace TALBEREL
{
    /// <summary>
    /// Pulse width output on the digital ports, as a duty cycle of 0..100 percent.
    /// </summary>
    public class PWM
    {
        private readonly TALBEREL _talberel;

        internal PWM(TALBEREL talberel)
        {
            _talberel = talberel;
        }

        public int GetPWM(Digital.DigitalPortEnum port)
        {
            return Convert.ToInt32(_talberel.Request("pwm-read " + port));
        }

        public void SetPWM(Digital.DigitalPortEnum port, int dutyCycle)
        {
            SetPWM(new PWMItem(port, dutyCycle));
        }

        /// <summary>
        /// Sets several ports in one request; each duty cycle is kept within 0..100. On a board that
        /// is not connected nothing is sent.
        /// </summary>
        public void SetPWM(params PWMItem[] items)
        {
            _talberel.Send("pwm" + string.Concat(items.Select(m => " " + m.Port + " " + Math.Max(0, Math.Min(100, m.DutyCycle)))));
        }
    }
}
