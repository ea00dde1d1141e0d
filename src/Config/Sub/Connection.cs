/*
 * Holds per-connection settings as parallel arrays of five entries each. These cover port names,
 * TCP ports and enable flags, battery monitor flags and voltages, bus speeds, server flags and
 * baud rates. Single values cover baud timing and line control. Connection scripts live in
 * ScriptConnectionEstablished; two array properties only feed it, returning empty arrays when read
 * and copying each written entry into the slot with the same index.
 */
using System;
using System.Linq;
using ARC.Config.Sub.Reusable;

namespace ARC.Config.Sub
{
    [Serializable]
    public class Connection
    {
        /// <summary>
        /// All five script slots are created up front, so the setters below can write into any
        /// index from 0 to 4 without a null check.
        /// </summary>
        public ScriptDefinition[] ScriptConnectionEstablished = new ScriptDefinition[] { new ScriptDefinition(),
                                                                                          new ScriptDefinition(),
                                                                                          new ScriptDefinition(),
                                                                                          new ScriptDefinition(),
                                                                                          new ScriptDefinition()
                                                                                        };
        /// <summary>
        /// Write-only proxy. Reading returns a new empty array; writing copies value[i] into
        /// ScriptConnectionEstablished[i].EZScript for each i. Unlike the string proxies elsewhere,
        /// empty or null entries are copied too. An array of two entries updates slots 0 and 1 and
        /// leaves slots 2 to 4 alone. An array longer than five writes the first five slots and
        /// then throws IndexOutOfRangeException, and a null array throws on value.Length.
        /// </summary>
        public string[] ConnectionEstablishedScripts
        {
            get { return new string[0]; }
            set
            {
                if (value.Length > 0)
                    for (int i = 0; i < value.Length; i++)
                        ScriptConnectionEstablished[i].EZScript = value[i];
            }
        }
        /// <summary>
        /// Same rules, writing the BlocklyXML of the matching slot.
        /// </summary>
        public string[] ConnectionEstablishedScriptsXML
        {
            get { return new string[0]; }
            set
            {
                if (value.Length > 0)
                    for (int i = 0; i < value.Length; i++)
                        ScriptConnectionEstablished[i].BlocklyXML = value[i];
            }
        }
        /// <summary>
        /// Port names start empty, one per slot.
        /// </summary>
        public string[] ConnectionPorts = new string[] { String.Empty,
                                                         String.Empty,
                                                         String.Empty,
                                                         String.Empty,
                                                         String.Empty
                                                       };
        /// <summary>
        /// Default TCP ports run from 6666 to 6670, one per slot, and ConnectionTCPEnabled starts
        /// every slot disabled.
        /// </summary>
        public int[] ConnectionTCPPorts = new int[] { 6666,
                                                      6667,
                                                      6668,
                                                      6669,
                                                      6670
                                                    };
        public bool[] ConnectionTCPEnabled = new bool[] { false,
                                                          false,
                                                          false,
                                                          false,
                                                          false
                                                        };
        public bool[] v4EnableBatteryMonitor = new bool[] { true,
                                                            true,
                                                            true,
                                                            true,
                                                            true
                                                          };
        /// <summary>
        /// If false, it disables the battery monitor. If true, battery monitor is enabled automatically. The auto-battery monitor setting from the hardware overrides the user choice here. This was added so the v4 can disable the monitory if no battery is detected.
        /// </summary>
        public bool v4EnableBatteryMonitorOverride = false;
        /// <summary>
        /// Every slot starts at Constants.TALBEREL_DEFAULT_LOW_BATTERY_VOLTAGE; the decimal type
        /// keeps that value exact.
        /// </summary>
        public decimal[] v4BatteryMonitorVoltage = new decimal[] { Constants.TALBEREL_DEFAULT_LOW_BATTERY_VOLTAGE,
                                                                   Constants.TALBEREL_DEFAULT_LOW_BATTERY_VOLTAGE,
                                                                   Constants.TALBEREL_DEFAULT_LOW_BATTERY_VOLTAGE,
                                                                   Constants.TALBEREL_DEFAULT_LOW_BATTERY_VOLTAGE,
                                                                   Constants.TALBEREL_DEFAULT_LOW_BATTERY_VOLTAGE
                                                                 };
        public int[] i2cSpeed = new int[] { 100000,
                                            100000,
                                            100000,
                                            100000,
                                            100000
                                          };
        public bool[] EZBv5Server = new bool[] { false,
                                                 false,
                                                 false,
                                                 false,
                                                 false
                                               };
        public int[] BaudRates = new int[] { 9600,
                                             9600,
                                             9600,
                                             9600,
                                             9600
                                           };
        public int BAUD4800 = 3850;
        public int BAUD9600 = 1925;
        public int BAUD19200 = 959;
        public int BAUD38400 = 477;
        public int BAUD57600 = 316;
        public int BAUD115200 = 157;
        /// <summary>
        /// DTREnable and RTSEnable are single values, not per slot, and both start false.
        /// </summary>
        public bool DTREnable = false;
        public bool RTSEnable = false;
    }
}
