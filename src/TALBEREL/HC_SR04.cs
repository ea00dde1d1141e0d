using System;

namespace TALBEREL
{
    /// <summary>
    /// Ultrasonic distance sensor on a trigger and an echo digital port.
    /// </summary>
    public class HC_SR04
    {
        private readonly TALBEREL _talberel;

        internal HC_SR04(TALBEREL talberel)
        {
            _talberel = talberel;
        }

        /// <summary>
        /// The shortest time between two readings worth waiting for.
        /// </summary>
        public int MinPoolTimeMS
        {
            get { return 50; }
        }

        /// <summary>
        /// The distance the board measures (0..255).
        /// </summary>
        public int GetValue(Digital.DigitalPortEnum triggerPort, Digital.DigitalPortEnum echoPort)
        {
            return Convert.ToInt32(_talberel.Request("distance " + triggerPort + " " + echoPort));
        }
    }
}
