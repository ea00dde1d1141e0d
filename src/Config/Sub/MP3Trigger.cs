/*
 * Holds the digital port, volume and UART baud rate (default 38400) for an MP3 trigger. The
 * DigitalPort string only takes writes: non-empty text is parsed into DigitalPortv2, and reading
 * returns empty.
 */
using ARC.Config.Sub.Reusable;
using System;

namespace ARC.Config.Sub
{
    public class MP3Trigger
    {
        public string DigitalPort
        {
            get
            { return string.Empty; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                { Enum.TryParse(value, out DigitalPortv2.DigitalPort); }
            }
        }
        public ARC.Config.Sub.Reusable.DigitalPortDefinition DigitalPortv2 = new Reusable.DigitalPortDefinition();
        public int MP3TriggerVolume = 100;
        public TALBEREL.Uart.BAUD_RATE_ENUM MP3TriggerBaudRate = TALBEREL.Uart.BAUD_RATE_ENUM.Baud_38400;
    }
}
