/*
 * Polls one digital port every 500 ms by default and names the variable for its value. The
 * DigitalPort string only takes writes, parsing non-empty text into DigitalPortv2.
 */
using System;

namespace ARC.Config.Sub
{
    public class ReadDigital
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
        public int DigitalPortReadIntervalMs = 500;
        public string VariableName = "$DigitalPort";
    }
}
