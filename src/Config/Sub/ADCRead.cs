using System;
using ARC.Config.Sub.Reusable;
using static TALBEREL.ADC;

namespace ARC.Config.Sub
{
    [Serializable]
    public class ADCRead
    {
        /// <summary> EZ-B Index </summary>
        public int TALBERELIndex;

        /// <summary> Determines if the form should initially pause the ADC </summary>
        public bool Paused;

        /// <summary> Determines which ADC port 0-7 </summary>
        public ADCPortEnum ADCPort;

        /// <summary> In milliseconds, how long to wait until the next ADC read </summary>
        public int ADCReadIntervalMs = 500;

        /// <summary> Determines which Unit time is displayed (Celsius/Fahrenheit/Meters/Feet/Kilograms/Pounds/Volts/Custom) </summary>
        public string ADCUnit = "Volts";

        /// <summary> Calculate the ADC value before displaying </summary>
        public decimal ADCMultiplier = 0.0128125M;

        /// <summary>
        /// This default variable name is kept unless a saved value replaces it.
        /// </summary>
        public string VariableName = "$ADCRead";
    }
}
