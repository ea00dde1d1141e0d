/*
 * Holds one digital port for PWM output in PWMPortv2. The PWMPort string parses non-empty text
 * into that field and always reads as empty.
 */
using ARC.Config.Sub.Reusable;
using System;

namespace ARC.Config.Sub
{
    public class PWM
    {
        public string PWMPort
        {
            get
            { return string.Empty; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                { Enum.TryParse(value, out PWMPortv2.DigitalPort); }
            }
        }
        public ARC.Config.Sub.Reusable.DigitalPortDefinition PWMPortv2 = new Reusable.DigitalPortDefinition();

    }
}
