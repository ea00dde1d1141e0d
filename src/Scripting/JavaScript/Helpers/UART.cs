using System.Text;

namespace ARC.Scripting.JavaScript.Helpers
{
    /// <summary>
    /// Kept out of renaming so the script engine can reach the class and its public methods by
    /// their declared names.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude = true, ApplyToMembers = true)]
    class UART : DynamicCommandTemplate
    {
        /// <summary>
        /// Registers the class with the engine under the name "UART"; scripts call these methods
        /// through that name.
        /// </summary>
        public UART(JavascriptEngine engine) : base(engine, "UART", "UART/Serial methods")
        {
        }

        /// <summary>
        /// Holds no resources of its own, so there is nothing to release on dispose.
        /// </summary>
        protected override void DisposeOverride()
        {
            
        }

        /// <summary>
        /// Writes the provided string to the specified hardware serial UART.
        /// </summary>
        /// <param name="uartIndex"></param>
        /// <param name="str"></param>
        public void HardwareUartWriteString(int uartIndex, string str)
        {
            // Every overload without an talberelIndex targets controller 0, the first entry in
            // TALBERELManager.EZBs.
            HardwareUartWriteString(uartIndex, str, 0);
        }

        /// <summary>
        /// Writes the provided string to the specified hardware serial UART.
        /// </summary>
        /// <param name="uartIndex"></param>
        /// <param name="str"></param>
        /// <param name="talberelIndex"></param>
        public void HardwareUartWriteString(int uartIndex, string str, int talberelIndex)
        {
            // Text goes out as ASCII, so each character outside the ASCII range becomes one
            // substitute byte, and the byte count always equals str.Length. A null str throws
            // before anything is written.
            TALBERELManager.EZBs[talberelIndex].Uart.UARTExpansionWrite(uartIndex, Encoding.ASCII.GetBytes(str));
        }

        /// <summary>
        /// Writes the byte to the specified hardware serial UART.
        /// </summary>
        /// <param name="uartIndex"></param>
        /// <param name="byte"></param>
        public void HardwareUartWrite(int uartIndex, byte @byte)
        {
            // Wraps the single byte in a one-element array and sends it through the array overload
            // on controller 0.
            HardwareUartWrite(uartIndex, new[] { @byte }, 0);
        }

        /// <summary>
        /// Writes the byte to the specified hardware serial UART.
        /// </summary>
        /// <param name="uartIndex"></param>
        /// <param name="byte"></param>
        /// <param name="talberelIndex"></param>
        public void HardwareUartWrite(int uartIndex, byte @byte, int talberelIndex)
        {
            // An talberelIndex outside TALBERELManager.EZBs throws before the UART is touched.
            TALBERELManager.EZBs[talberelIndex].Uart.UARTExpansionWrite(uartIndex, new[] { @byte });
        }

        /// <summary>
        /// Writes the byte array to the specified hardware serial UART.
        /// </summary>
        /// <param name="uartIndex"></param>
        /// <param name="byteArray"></param>
        public void HardwareUartWrite(int uartIndex, byte[] byteArray)
        {
            HardwareUartWrite(uartIndex, byteArray, 0);
        }

        /// <summary>
        /// Writes the byte array to the specified hardware serial UART.
        /// </summary>
        /// <param name="uartIndex"></param>
        /// <param name="byteArray"></param>
        /// <param name="talberelIndex"></param>
        public void HardwareUartWrite(int uartIndex, byte[] byteArray, int talberelIndex)
        {
            // The array is handed to the controller unchanged; nothing here checks its length or
            // nulls.
            TALBERELManager.EZBs[talberelIndex].Uart.UARTExpansionWrite(uartIndex, byteArray);
        }

        /// <summary>
        /// Attempts to read all bytes waiting in the specified hardware serial UART buffer and return as a string.
        /// </summary>
        /// <param name="uartIndex"></param>
        /// <returns></returns>
        public string HardwareUartReadStringAvailable(int uartIndex)
        {
            return HardwareUartReadStringAvailable(uartIndex, 0);
        }

        /// <summary>
        /// Attempts to read all bytes waiting in the specified hardware serial UART buffer and return as a string.
        /// </summary>
        /// <param name="uartIndex"></param>
        /// <param name="talberelIndex"></param>
        /// <returns></returns>
        public string HardwareUartReadStringAvailable(int uartIndex, int talberelIndex)
        {
            // Bytes above 127 decode to a substitute character, so binary data read here cannot be
            // rebuilt from the string; use HardwareUartReadAvailable for raw bytes.
            return Encoding.ASCII.GetString(TALBERELManager.EZBs[talberelIndex].Uart.UARTExpansionReadAvailable(uartIndex));
        }

        /// <summary>
        /// Returns all bytes available in the specified hardware serial UART buffer.
        /// </summary>
        /// <param name="uartIndex"></param>
        /// <returns></returns>
        public byte[] HardwareUartReadAvailable(int uartIndex)
        {
            return HardwareUartReadAvailable(uartIndex, 0);
        }

        /// <summary>
        /// Returns all bytes available in the specified hardware serial UART buffer.
        /// </summary>
        /// <param name="uartIndex"></param>
        /// <param name="talberelIndex"></param>
        /// <returns></returns>
        public byte[] HardwareUartReadAvailable(int uartIndex, int talberelIndex)
        {
            // Returns whatever is buffered right now; when nothing is waiting the result is
            // whatever the controller's read returns for an empty buffer.
            return TALBERELManager.EZBs[talberelIndex].Uart.UARTExpansionReadAvailable(uartIndex);
        }

        /// <summary>
        /// Reads the specified number of bytes from the hardware uart buffer and returns the bytes read as a string.
        /// </summary>
        /// <param name="uartIndex"></param>
        /// <param name="bytesToRead"></param>
        /// <returns></returns>
        public string HardwareUartReadString(int uartIndex, int bytesToRead)
        {
            return HardwareUartReadString(uartIndex, bytesToRead, 0);
        }

        /// <summary>
        /// Reads the specified number of bytes from the hardware uart buffer and returns the bytes read as a string.
        /// </summary>
        /// <param name="uartIndex"></param>
        /// <param name="bytesToRead"></param>
        /// <param name="talberelIndex"></param>
        /// <returns></returns>
        public string HardwareUartReadString(int uartIndex, int bytesToRead, int talberelIndex)
        {
            // The string has one character per byte that HardwareUartRead returns, ASCII decoded
            // as in the other read methods.
            return Encoding.ASCII.GetString(HardwareUartRead(uartIndex, bytesToRead, talberelIndex));
        }

        /// <summary>
        /// Reads the specified number of bytes from the hardware uart buffer.
        /// </summary>
        /// <param name="uartIndex"></param>
        /// <param name="bytesToRead"></param>
        /// <returns></returns>
        public byte[] HardwareUartRead(int uartIndex, int bytesToRead)
        {
            return HardwareUartRead(uartIndex, bytesToRead, 0);
        }

        /// <summary>
        /// Reads the specified number of bytes from the hardware uart buffer.
        /// </summary>
        /// <param name="uartIndex"></param>
        /// <param name="bytesToRead"></param>
        /// <param name="talberelIndex"></param>
        /// <returns></returns>
        public byte[] HardwareUartRead(int uartIndex, int bytesToRead, int talberelIndex)
        {
            // How many bytes come back when fewer than bytesToRead are waiting is up to
            // UARTExpansionRead.
            return TALBERELManager.EZBs[talberelIndex].Uart.UARTExpansionRead(uartIndex, bytesToRead);
        }

        /// <summary>
        /// Determines if there are any bytes waiting in the UART buffer.
        /// </summary>
        /// <param name="uartIndex"></param>
        /// <returns></returns>
        public int HardwareUartAvailable(int uartIndex)
        {
            return HardwareUartAvailable(uartIndex, 0);
        }

        /// <summary>
        /// Determines if there are any bytes waiting in the UART buffer.
        /// </summary>
        /// <param name="uartIndex"></param>
        /// <param name="talberelIndex"></param>
        /// <returns></returns>
        public int HardwareUartAvailable(int uartIndex, int talberelIndex)
        {
            // Returns a count, not a flag; 0 means nothing is waiting.
            return TALBERELManager.EZBs[talberelIndex].Uart.UARTExpansionAvailableBytes(uartIndex);
        }

        /// <summary>
        /// Initializes the hardware serial UART to the specified baud rate.
        /// Valid baud rates are 115200, 57600, 38400, 19200, 9600, and 2400.
        /// </summary>
        /// <param name="uartIndex"></param>
        /// <param name="baud"></param>
        public void InitHardwareUart(int uartIndex, uint baud)
        {
            InitHardwareUart(uartIndex, baud, 0);
        }

        /// <summary>
        /// Initializes the hardware serial UART to the specified baud rate.
        /// Valid baud rates are 115200, 57600, 38400, 19200, 9600, and 2400.
        /// </summary>
        /// <param name="uartIndex"></param>
        /// <param name="baud"></param>
        /// <param name="talberelIndex"></param>
        public void InitHardwareUart(int uartIndex, uint baud, int talberelIndex)
        {
            // The baud is passed through as given; nothing here checks it against the listed
            // rates.
            TALBERELManager.EZBs[talberelIndex].Uart.UARTExpansionInit(uartIndex, baud);
        }

        /// <summary>
        /// Writes the byte to the specified serial port.
        /// Valid baud rates are 115200, 57600, 38400, 19200, 9600, and 2400.
        /// </summary>
        /// <param name="port"></param>
        /// <param name="baud"></param>
        /// <param name="byte"></param>
        public void SendSerial(int port, int baud, byte @byte)
        {
            SendSerial(port, baud, new[] { @byte }, 0);
        }

        /// <summary>
        /// Writes the byte to the specified serial port.
        /// Valid baud rates are 115200, 57600, 38400, 19200, 9600, and 2400.
        /// </summary>
        /// <param name="port"></param>
        /// <param name="baud"></param>
        /// <param name="byte"></param>
        /// <param name="talberelIndex"></param>
        public void SendSerial(int port, int baud, byte @byte, int talberelIndex)
        {
            // The int port is cast straight to DigitalPortEnum without any range check, and the
            // int baud is turned into the controller's baud type by GetBaudRate before sending.
            TALBERELManager.EZBs[talberelIndex].Uart.SendSerial((global::TALBEREL.Digital.DigitalPortEnum)port, Scripting.EZScript.Helper.GetBaudRate(baud), @byte);
        }

        /// <summary>
        /// Writes the byte array to the specified serial port.
        /// Valid baud rates are 115200, 57600, 38400, 19200, 9600, and 2400.
        /// </summary>
        /// <param name="port"></param>
        /// <param name="baud"></param>
        /// <param name="byteArray"></param>
        public void SendSerial(int port, int baud, byte[] byteArray)
        {
            SendSerial(port, baud, byteArray, 0);
        }

        /// <summary>
        /// Writes the byte array to the specified serial port.
        /// Valid baud rates are 115200, 57600, 38400, 19200, 9600, and 2400.
        /// </summary>
        /// <param name="port"></param>
        /// <param name="baud"></param>
        /// <param name="byteArray"></param>
        /// <param name="talberelIndex"></param>
        public void SendSerial(int port, int baud, byte[] byteArray, int talberelIndex)
        {
            // Unlike the hardware UART writes, this sends through a digital port at a baud chosen
            // on every call, so no init step is needed first.
            TALBERELManager.EZBs[talberelIndex].Uart.SendSerial((global::TALBEREL.Digital.DigitalPortEnum)port, Scripting.EZScript.Helper.GetBaudRate(baud), byteArray);
        }

        /// <summary>
        /// Writes the string to the specified serial port.
        /// Valid baud rates are 115200, 57600, 38400, 19200, 9600, and 2400.
        /// </summary>
        /// <param name="port"></param>
        /// <param name="baud"></param>
        /// <param name="str"></param>
        public void SendSerialString(int port, int baud, string str)
        {
            SendSerialString(port, baud, str, 0);
        }

        /// <summary>
        /// Writes the string to the specified serial port.
        /// Valid baud rates are 115200, 57600, 38400, 19200, 9600, and 2400.
        /// </summary>
        /// <param name="port"></param>
        /// <param name="baud"></param>
        /// <param name="str"></param>
        /// <param name="talberelIndex"></param>
        public void SendSerialString(int port, int baud, string str, int talberelIndex)
        {
            // Encodes the string as ASCII the same way HardwareUartWriteString does, then sends it
            // through the digital port.
            TALBERELManager.EZBs[talberelIndex].Uart.SendSerial((global::TALBEREL.Digital.DigitalPortEnum)port, Scripting.EZScript.Helper.GetBaudRate(baud), Encoding.ASCII.GetBytes(str));
        }
    }
}
