/*
 * Parses a port argument into BoardIndex and Port the same way as HelperCmd. It also adds
 * properties that turn Port into an ADC, digital or servo port enum on demand.
 */
using TALBEREL;
using System;
using System.Linq;

namespace ARC.Scripting.EZScript
{
    /// <summary>
    /// Helps with parsing a port like 1.A0 where the board number must be extracted
    /// </summary>
    public class HelperPortParser
    {
        public int BoardIndex = 0;
        public string Port = string.Empty;

        public HelperPortParser(string text)
        {
            text = text.Replace("\"", string.Empty);
            text = text.Trim();

            if (text.Contains("."))
            {
                string[] arr = Common.SplitOnlyOnce(text, '.');
                try
                {
                    // Every failure is reported with the same message, because the bare catch
                    // discards the original exception. That covers a first piece that is not a
                    // whole number, one that exceeds Int16, and one that falls outside
                    // TALBERELManager.EZBs.
                    BoardIndex = Convert.ToInt16(arr[0]);

                    //Invalid
                    if (BoardIndex >= TALBERELManager.EZBs.Length)
                        throw new Exception();

                    //Invalid
                    if (BoardIndex < 0)
                        throw new Exception();
                }
                catch { throw new Exception($"Invalid EZ-B Board Index: {text}"); }

                try
                {
                    Port = arr[1];
                }
                catch { throw new Exception($"Invalid EZ-B Board Index and Port: {text}"); }
            }
            else
            {
                BoardIndex = 0;
                Port = text;
            }
        }

        /// <summary>
        /// Convert Port to ADCPort
        /// </summary>
        public ADC.ADCPortEnum ADCPort
        {
            get
            {
                // Port is parsed again, case-insensitively, on every read. A Port that names no
                // member therefore passes the constructor and throws ArgumentException only when
                // this property is used. Enum.Parse also accepts a numeric Port string.
                return (ADC.ADCPortEnum)Enum.Parse(typeof(ADC.ADCPortEnum), Port, true);
            }
        }
        /// <summary>
        /// Convert Port to DigitalPort
        /// </summary>
        public Digital.DigitalPortEnum DigitalPort
        {
            get
            {
                // Same on-demand, case-insensitive parse as ADCPort, against the digital port
                // enum.
                return (Digital.DigitalPortEnum)Enum.Parse(typeof(Digital.DigitalPortEnum), Port, true);
            }
        }
        /// <summary>
        /// Convert Port to ServoPort
        /// </summary>
        public Servo.ServoPortEnum ServoPort
        {
            get
            {
                // Same on-demand parse, against the servo port enum.
                return (Servo.ServoPortEnum)Enum.Parse(typeof(Servo.ServoPortEnum), Port, true);
            }
        }

        public override string ToString()
        {
            return string.Format("Board: {0}, Port: {1}", BoardIndex, Port);
        }
    }
}
