using System;
using ARC.Config.Sub.Reusable;
using static TALBEREL.ADC;

namespace ARC.Config.Sub
{
    [Serializable]
    public class ADCGraph
    {
        /// <summary> EZ-B Index </summary>
        public int TALBERELIndex;

        /// <summary> Determines if the form should initially pause the ADC </summary>
        public bool Paused;

        /// <summary> Determines which ADC port 0-7 </summary>
        public ADCPortEnum ADCPort;

        /// <summary> In milliseconds, how long to wait until the next ADC read </summary>
        public int ADCReadIntervalMs = 500;

        /// <summary> Determines what color the meter control should be </summary>
        public ConfigurationFormV2.MeterColorEnum ADCMeterColor = ConfigurationFormV2.MeterColorEnum.Green;

        /// <summary>
        /// This default variable name is kept unless a saved value replaces it.
        /// </summary>
        public string VariableName = "$ADCGraph";
    }
}
