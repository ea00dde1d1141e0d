namespace ARC.Config.Sub
{
    /// <summary>
    /// BV4113 Configuration
    /// </summary>
    public class BV4113MovementPanel
    {
        /// <summary>
        /// Selected Serial Port For Configuration
        /// </summary>
        public TALBEREL.Digital.DigitalPortEnum BV4113SerialPort;

        /// <summary>
        /// Movement Speed
        /// </summary>
        public byte MovementSpeedValue = MovementManager.MAX_SPEED;
    }
}
