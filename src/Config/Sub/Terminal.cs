/*
 * Holds a serial port name and a last-text string, both starting empty, and a baud rate of 9600.
 */
namespace ARC.Config.Sub
{
    public class Terminal
    {
        public string SerialPort = string.Empty;
        public int BaudRate = 9600;
        public string LastText = string.Empty;
    }
}
