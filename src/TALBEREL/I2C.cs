namespace TALBEREL
{
    /// <summary>
    /// The board's I2C bus, as master.
    /// </summary>
    public class I2C
    {
        private readonly TALBEREL _talberel;

        internal I2C(TALBEREL talberel)
        {
            _talberel = talberel;
        }

        public void Write(byte address, byte[] data)
        {
            _talberel.Request("i2c-write " + address + " " + TALBEREL.Hex(data));
        }

        /// <summary>
        /// Reads from the device at address; fewer bytes come back if it has fewer.
        /// </summary>
        public byte[] Read(byte address, byte bytesToRead)
        {
            return TALBEREL.FromHex(_talberel.Request("i2c-read " + address + " " + bytesToRead));
        }

        public void SetClockSpeed(uint speed)
        {
            _talberel.Request("i2c-clock " + speed);
        }
    }
}
