/*
 * Ping sensor ports, a 250 ms read interval, and a collision threshold of 30; it starts paused.
 * The port strings only take writes and parse non-empty text into the v2 fields.
 */
namespace ARC.Config.Sub
{
    public class PingCollision
    {
        public string PingTriggerPort
        {
            get
            { return string.Empty; }
            set
            {
                // Null or empty text keeps the existing port, and any other text goes to
                // Enum.TryParse.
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
        public bool Paused = true;
        public ARC.Config.Sub.Reusable.DigitalPortDefinition PingTriggerPortv2 = new Reusable.DigitalPortDefinition();
        public ARC.Config.Sub.Reusable.DigitalPortDefinition PingEchoPortv2 = new Reusable.DigitalPortDefinition();
        public int PingReadIntervalMS = 250;
        public int CollisionDetectionValue = 30;
    }
}
