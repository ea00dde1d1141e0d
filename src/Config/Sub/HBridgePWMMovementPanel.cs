/*
 * Holds the digital ports for driving two motors through an H-bridge, with one PWM port and two
 * trigger ports for each side. Each port is kept in a DigitalPortDefinition that has its own
 * default pin. Each port also has a string property that only takes input: setting it parses the
 * text into the matching definition, and reading it always returns an empty string. The definition
 * fields are therefore the one place that holds each choice.
 */
using TALBEREL;
using System;

namespace ARC.Config.Sub
{
    public class HBridgePWMMovementPanel
    {
        /// <summary>
        /// The left PWM output defaults to D14, and the left triggers below default to D11 and D10.
        /// </summary>
        public ARC.Config.Sub.Reusable.DigitalPortDefinition HBridgeLeftPWMv2 = new Reusable.DigitalPortDefinition { DigitalPort = TALBEREL.Digital.DigitalPortEnum.D14 };
        public string HBridgeLeftPWM
        {
            // This always returns empty, so the port can only be read through HBridgeLeftPWMv2.
            get
            { return string.Empty; }
            set
            {
                // Null or empty text leaves the current port unchanged. Any other text goes to
                // Enum.TryParse, which writes the enum's default value into the field when the
                // text does not parse.
                if (!string.IsNullOrEmpty(value))
                { Enum.TryParse(value, out HBridgeLeftPWMv2.DigitalPort); }
            }
        }


        public ARC.Config.Sub.Reusable.DigitalPortDefinition HBridgeLeftTriggerAv2 = new Reusable.DigitalPortDefinition { DigitalPort = TALBEREL.Digital.DigitalPortEnum.D11 };
        public string HBridgeLeftTriggerA
        {
            get
            { return string.Empty; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                { Enum.TryParse(value, out HBridgeLeftTriggerAv2.DigitalPort); }
            }
        }


        public ARC.Config.Sub.Reusable.DigitalPortDefinition HBridgeLeftTriggerBv2 = new Reusable.DigitalPortDefinition { DigitalPort = TALBEREL.Digital.DigitalPortEnum.D10 };
        public string HBridgeLeftTriggerB
        {
            get
            { return string.Empty; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                { Enum.TryParse(value, out HBridgeLeftTriggerBv2.DigitalPort); }
            }
        }


        /// <summary>
        /// The right side follows the same pattern, with PWM on D15 and triggers on D12 and D13.
        /// </summary>
        public ARC.Config.Sub.Reusable.DigitalPortDefinition HBridgeRightPWMv2 = new Reusable.DigitalPortDefinition { DigitalPort = TALBEREL.Digital.DigitalPortEnum.D15 };
        public string HBridgeRightPWM
        {
            get
            { return string.Empty; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                { Enum.TryParse(value, out HBridgeRightPWMv2.DigitalPort); }
            }
        }


        public ARC.Config.Sub.Reusable.DigitalPortDefinition HBridgeRightTriggerAv2 = new Reusable.DigitalPortDefinition { DigitalPort = TALBEREL.Digital.DigitalPortEnum.D12 };
        public string HBridgeRightTriggerA
        {
            get
            { return string.Empty; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                { Enum.TryParse(value, out HBridgeRightTriggerAv2.DigitalPort); }
            }
        }


        public ARC.Config.Sub.Reusable.DigitalPortDefinition HBridgeRightTriggerBv2 = new Reusable.DigitalPortDefinition { DigitalPort = TALBEREL.Digital.DigitalPortEnum.D13 };
        public string HBridgeRightTriggerB
        {
            get
            { return string.Empty; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                { Enum.TryParse(value, out HBridgeRightTriggerBv2.DigitalPort); }
            }
        }

    }
}
