/*
 * Stores a digital port inside a DigitalPortDefinition. The DigitalPort string property always
 * reads as empty and, when set, parses its text into that definition's port.
 */
using ARC.Config.Sub.Reusable;
using TALBEREL;
using System;

namespace ARC.Config.Sub
{
    [Serializable]
    public class SetDigital
    {
        public string DigitalPort
        {
            get { return string.Empty; }
            set
            {
                // Null and empty values are skipped. Enum.TryParse is case-sensitive here and
                // writes the enum's default on failure, so unparseable text resets the port
                // instead of leaving it unchanged.
                if (!string.IsNullOrEmpty(value))
                    Enum.TryParse(value, out DigitalPortv2.DigitalPort);
            }
        }

        public DigitalPortDefinition DigitalPortv2 = new DigitalPortDefinition();
    }
}
