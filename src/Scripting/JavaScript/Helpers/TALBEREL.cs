/*
 * Exposes entry-level status to scripts for an entry in TALBERELManager.EZBs: battery voltage and
 * CPU temperature through EZBv4Manager, plus connection state. Voltage and temperature default to
 * entry 0, while IsConnected here always needs an explicit index.
 */
using System.Reflection;

namespace ARC.Scripting.JavaScript.Helpers
{
    [ObfuscationAttribute(Exclude = true, ApplyToMembers = true)]
    internal class TALBEREL : DynamicCommandTemplate
    {
        #region constructor
        public TALBEREL(JavascriptEngine engine) : base(engine, "TALBEREL", "TALBEREL Methods") { }

        #endregion
        #region Dispose

        protected override void DisposeOverride() { }
        #endregion

        public decimal GetVoltage()
        {
            return GetVoltage(0);
        }

        public decimal GetVoltage(int talberelIndex)
        {
            // The value from GetBatteryVoltage is returned as a decimal with no unit conversion in
            // this class.
            return TALBERELManager.EZBs[talberelIndex].EZBv4Manager.GetBatteryVoltage();
        }

        public decimal GetCPUTemp()
        {
            return GetCPUTemp(0);
        }

        public decimal GetCPUTemp(int talberelIndex)
        {
            return TALBERELManager.EZBs[talberelIndex].EZBv4Manager.GetCPUTemperature();
        }

        public bool IsConnected(int talberelIndex)
        {
            return TALBERELManager.EZBs[talberelIndex].IsConnected;
        }

    }
}
