using System;

namespace TALBEREL
{
    /// <summary>
    /// The board's analog inputs, read with 12-bit resolution.
    /// </summary>
    public class ADC
    {
        public enum ADCPortEnum
        {
            A0, A1, A2, A3, A4, A5, A6, A7,
            // Scripts also name the ports ADC0..ADC7.
            ADC0 = A0, ADC1 = A1, ADC2 = A2, ADC3 = A3, ADC4 = A4, ADC5 = A5, ADC6 = A6, ADC7 = A7
        }

        private readonly TALBEREL _talberel;

        internal ADC(TALBEREL talberel)
        {
            _talberel = talberel;
        }

        /// <summary>
        /// The reading scaled to 8 bits (0..255).
        /// </summary>
        public int GetADCValue(ADCPortEnum port)
        {
            return GetADCValue12Bit(port) >> 4;
        }

        /// <summary>
        /// The reading as the board measures it (0..4095).
        /// </summary>
        public int GetADCValue12Bit(ADCPortEnum port)
        {
            return Convert.ToInt32(_talberel.Request("adc " + port));
        }
    }
}
