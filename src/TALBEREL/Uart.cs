using System;

namespace TALBEREL
{
    /// <summary>
    /// Serial output on any digital port, and the board's hardware UARTs.
    /// </summary>
    public class Uart
    {
        /// <summary>
        /// Rates for serial output on digital ports; each value is its baud rate.
        /// </summary>
        public enum BAUD_RATE_ENUM
        {
            Baud_4800 = 4800,
            Baud_9600 = 9600,
            Baud_19200 = 19200,
            Baud_38400 = 38400,
            Baud_57600 = 57600,
            Baud_115200 = 115200
        }

        private readonly TALBEREL _talberel;

        internal Uart(TALBEREL talberel)
        {
            _talberel = talberel;
        }

        public void SendSerial(Digital.DigitalPortEnum port, BAUD_RATE_ENUM baud, byte data)
        {
            SendSerial(port, baud, new byte[] { data });
        }

        /// <summary>
        /// Sends the bytes out of a digital port at the given rate.
        /// </summary>
        public void SendSerial(Digital.DigitalPortEnum port, BAUD_RATE_ENUM baud, byte[] data)
        {
            _talberel.Request("serial " + port + " " + (int)baud + " " + TALBEREL.Hex(data));
        }

        /// <summary>
        /// Tunes the bit timing the board uses for one rate of SendSerial.
        /// </summary>
        public void SetBaudClock(BAUD_RATE_ENUM baud, int clock)
        {
            _talberel.Request("serial-clock " + (int)baud + " " + clock);
        }

        public void UARTExpansionInit(int uartIndex, uint baud)
        {
            _talberel.Request("uart-init " + uartIndex + " " + baud);
        }

        public void UARTExpansionWrite(int uartIndex, byte[] data)
        {
            _talberel.Request("uart-write " + uartIndex + " " + TALBEREL.Hex(data));
        }

        /// <summary>
        /// How many received bytes wait in the UART's buffer.
        /// </summary>
        public int UARTExpansionAvailableBytes(int uartIndex)
        {
            return Convert.ToInt32(_talberel.Request("uart-available " + uartIndex));
        }

        /// <summary>
        /// Takes up to bytesToRead bytes from the UART's receive buffer.
        /// </summary>
        public byte[] UARTExpansionRead(int uartIndex, int bytesToRead)
        {
            return TALBEREL.FromHex(_talberel.Request("uart-read " + uartIndex + " " + bytesToRead));
        }

        public byte[] UARTExpansionReadAvailable(int uartIndex)
        {
            return UARTExpansionRead(uartIndex, UARTExpansionAvailableBytes(uartIndex));
        }
    }
}
