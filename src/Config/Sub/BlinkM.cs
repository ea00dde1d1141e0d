using System;

namespace ARC.Config.Sub
{
    /// <summary> BlinkM Configuration </summary>
    [Serializable]
    public class BlinkM 
    {
        /// <summary> EZ-B Index </summary>
        public int TALBERELIndex;

        /// <summary>
        /// Kept as hexadecimal text rather than a number.
        /// </summary>
        public string I2CAddress = "0x09";
    }
}
