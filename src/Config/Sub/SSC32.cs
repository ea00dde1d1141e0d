/*
 * Holds the serial settings: the port type, baud rate, port name, the UsMin and UsMax limits, and
 * a pause flag.
 */
using System;

namespace ARC.Config.Sub
{
    [Serializable]
    public class SSC32
    {
        public enum PortTypeEnum
        {
            UART0 = 0,
            UART1 = 1,
            UART2 = 2,
            /// <summary>
            /// COMPORT is pinned at 99, not next after UART2, so any stored number depends on these
            /// explicit values.
            /// </summary>
            COMPORT = 99
        }

        /// <summary>
        /// With no initializer this starts as UART0, the enum's zero value.
        /// </summary>
        public PortTypeEnum PortType;

        public uint Baud = 38400;
        public string Port = string.Empty;
        public int UsMax = 2250;
        public int UsMin = 650;
        public bool Paused = false;
    }
}
