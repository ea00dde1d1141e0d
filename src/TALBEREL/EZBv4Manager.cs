using System;
using System.Globalization;

namespace TALBEREL
{
    /// <summary>
    /// The board's power supply and processor readings.
    /// </summary>
    public class EZBv4Manager
    {
        private readonly TALBEREL _talberel;

        internal EZBv4Manager(TALBEREL talberel)
        {
            _talberel = talberel;
        }

        public decimal GetBatteryVoltage()
        {
            return Convert.ToDecimal(_talberel.Request("battery"), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// In degrees Celsius.
        /// </summary>
        public decimal GetCPUTemperature()
        {
            return Convert.ToDecimal(_talberel.Request("temperature"), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// When enabled, the board shuts its outputs down once the battery drops below voltage.
        /// </summary>
        public void SetLipoBatteryProtection(bool enabled, decimal voltage)
        {
            _talberel.Request(string.Format(CultureInfo.InvariantCulture, "lipo {0} {1}", enabled ? "on" : "off", voltage));
        }
    }
}
