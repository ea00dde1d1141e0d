/*
 * Stores the digital port choices for H-bridge drivers in three shapes. Two classes hold left and
 * right A and B trigger ports, and a PWM class adds one PWM port per side. Ports live in
 * DigitalPortDefinition fields. Matching string properties only feed them: each reads back as
 * string.Empty and parses a non-empty name into the DigitalPort of the linked definition. HBridge
 * and HBridgeMovementPanel share the same fields and the defaults D1 to D4; HBridgePWM uses
 * different defaults.
 */
using ARC.Config.Sub.Reusable;
using static TALBEREL.Digital;
using System;

namespace ARC.Config.Sub
{
    public class HBridge
    {
        public DigitalPortDefinition HBridgeLeftTriggerAv2 = new DigitalPortDefinition() { DigitalPort = DigitalPortEnum.D1 };
        public DigitalPortDefinition HBridgeLeftTriggerBv2 = new DigitalPortDefinition() { DigitalPort = DigitalPortEnum.D2 };
        public DigitalPortDefinition HBridgeRightTriggerAv2 = new DigitalPortDefinition() { DigitalPort = DigitalPortEnum.D3 };
        public DigitalPortDefinition HBridgeRightTriggerBv2 = new DigitalPortDefinition() { DigitalPort = DigitalPortEnum.D4 };

        /// <summary>
        /// Null and empty strings are skipped. Otherwise Enum.TryParse writes straight into
        /// HBridgeLeftTriggerAv2.DigitalPort through the out argument, and its bool result is
        /// discarded. A name that fails to parse therefore still overwrites the port with
        /// default(DigitalPortEnum), the value 0. Matching is case-sensitive, and a numeric string
        /// such as "3" parses to the enum value 3 even when no member has that value.
        /// </summary>
        public string HBridgeLeftTriggerA
        {
            get { return string.Empty; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                    Enum.TryParse(value, out HBridgeLeftTriggerAv2.DigitalPort);
            }
        }
        /// <summary>
        /// Same parse rules, targeting HBridgeLeftTriggerBv2.
        /// </summary>
        public string HBridgeLeftTriggerB
        {
            get { return string.Empty; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                    Enum.TryParse(value, out HBridgeLeftTriggerBv2.DigitalPort);
            }
        }
        /// <summary>
        /// Same rules for the right side A port.
        /// </summary>
        public string HBridgeRightTriggerA
        {
            get { return string.Empty; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                    Enum.TryParse(value, out HBridgeRightTriggerAv2.DigitalPort);
            }
        }
        public string HBridgeRightTriggerB
        {
            get { return string.Empty; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                    Enum.TryParse(value, out HBridgeRightTriggerBv2.DigitalPort);
            }
        }
    }

    /// <summary>
    /// Same fields, defaults and parse rules as HBridge, kept as a separate type.
    /// </summary>
    public class HBridgeMovementPanel
    {
        public DigitalPortDefinition HBridgeLeftTriggerAv2 = new DigitalPortDefinition() { DigitalPort = DigitalPortEnum.D1 };
        public DigitalPortDefinition HBridgeLeftTriggerBv2 = new DigitalPortDefinition() { DigitalPort = DigitalPortEnum.D2 };
        public DigitalPortDefinition HBridgeRightTriggerAv2 = new DigitalPortDefinition() { DigitalPort = DigitalPortEnum.D3 };
        public DigitalPortDefinition HBridgeRightTriggerBv2 = new DigitalPortDefinition() { DigitalPort = DigitalPortEnum.D4 };

        /// <summary>
        /// As in HBridge, a failed parse resets the port to default(DigitalPortEnum).
        /// </summary>
        public string HBridgeLeftTriggerA
        {
            get { return string.Empty; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                    Enum.TryParse(value, out HBridgeLeftTriggerAv2.DigitalPort);
            }
        }
        public string HBridgeLeftTriggerB
        {
            get { return string.Empty; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                    Enum.TryParse(value, out HBridgeLeftTriggerBv2.DigitalPort);
            }
        }
        public string HBridgeRightTriggerA
        {
            get { return string.Empty; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                    Enum.TryParse(value, out HBridgeRightTriggerAv2.DigitalPort);
            }
        }
        public string HBridgeRightTriggerB
        {
            get { return string.Empty; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                    Enum.TryParse(value, out HBridgeRightTriggerBv2.DigitalPort);
            }
        }
    }

    /// <summary>
    /// PWM variant: each side has A and B trigger ports plus a PWM port. The defaults put the left
    /// side on D1, D0 and D4 and the right side on D2, D3 and D5.
    /// </summary>
    public class HBridgePWM
    {
        public DigitalPortDefinition HBridgeLeftTriggerAv2 = new DigitalPortDefinition() { DigitalPort = DigitalPortEnum.D1 };
        public DigitalPortDefinition HBridgeLeftTriggerBv2 = new DigitalPortDefinition() { DigitalPort = DigitalPortEnum.D0 };
        public DigitalPortDefinition HBridgeLeftPWMv2 = new DigitalPortDefinition() { DigitalPort = DigitalPortEnum.D4 };
        public DigitalPortDefinition HBridgeRightTriggerAv2 = new DigitalPortDefinition() { DigitalPort = DigitalPortEnum.D2 };
        public DigitalPortDefinition HBridgeRightTriggerBv2 = new DigitalPortDefinition() { DigitalPort = DigitalPortEnum.D3 };
        public DigitalPortDefinition HBridgeRightPWMv2 = new DigitalPortDefinition() { DigitalPort = DigitalPortEnum.D5 };

        public string HBridgeLeftTriggerA
        {
            get { return string.Empty; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                    Enum.TryParse(value, out HBridgeLeftTriggerAv2.DigitalPort);
            }
        }
        public string HBridgeLeftTriggerB
        {
            get { return string.Empty; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                    Enum.TryParse(value, out HBridgeLeftTriggerBv2.DigitalPort);
            }
        }
        /// <summary>
        /// Parses into HBridgeLeftPWMv2 with the same skip-on-empty and reset-on-failure rules as
        /// the trigger setters.
        /// </summary>
        public string HBridgeLeftPWM
        {
            get { return string.Empty; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                    Enum.TryParse(value, out HBridgeLeftPWMv2.DigitalPort);
            }
        }
        public string HBridgeRightTriggerA
        {
            get { return string.Empty; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                    Enum.TryParse(value, out HBridgeRightTriggerAv2.DigitalPort);
            }
        }
        public string HBridgeRightTriggerB
        {
            get { return string.Empty; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                    Enum.TryParse(value, out HBridgeRightTriggerBv2.DigitalPort);
            }
        }
        /// <summary>
        /// Right PWM counterpart, targeting HBridgeRightPWMv2.
        /// </summary>
        public string HBridgeRightPWM
        {
            get { return string.Empty; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                    Enum.TryParse(value, out HBridgeRightPWMv2.DigitalPort);
            }
        }
    }
}
