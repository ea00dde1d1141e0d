/*
 * Holds one digital port for the NeoPixel controller in DigitalPortv2. The DigitalPort string
 * parses non-empty text into that field and reads back as empty.
 */
using ARC.Config.Sub.Reusable;
using System;

namespace ARC.Config.Sub
{
    public class NeoPixelController8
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
    }
}
