/*
 * Ping sensor settings: trigger and echo ports, a 250 ms read interval, a variable name, the
 * highest and lowest readings, a navigator flag, a multiplier, a heading, and an offset. Both port
 * strings only take writes: non-empty text is parsed into the matching v2 field, and reading
 * returns empty.
 */
namespace ARC.Config.Sub
{
    public class Ping
    {
        public string PingTriggerPort
        {
            get
            { return string.Empty; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                { System.Enum.TryParse(value, out PingTriggerPortv2.DigitalPort); }
            }
        }
        public string PingEchoPort
        {
            get
            { return string.Empty; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                { System.Enum.TryParse(value, out PingEchoPortv2.DigitalPort); }
            }
        }
        public ARC.Config.Sub.Reusable.DigitalPortDefinition PingTriggerPortv2 = new Reusable.DigitalPortDefinition();
        public ARC.Config.Sub.Reusable.DigitalPortDefinition PingEchoPortv2 = new Reusable.DigitalPortDefinition();
        /// <summary>
        /// The sensor starts paused.
        /// </summary>
        public bool Paused = true;
        public int PingReadIntervalMS = 250;
        public string VariableName = "$PingDistance";
        public int HighestReading = 100;
        public int LowestReading = 10;
        public bool UpdateNavigator;
        /// <summary>
        /// A double multiplier with a default of 1.25; the field is spelled Multipler.
        /// </summary>
        public double Multipler = 1.25;
        public int HeadingDegrees;
        public int OffsetFromCenter;
    }
}
