namespace TALBEREL.Firmware
{
    /// <summary>
    /// The known firmwares, filled by XMLFirmwareSimulator.Init on first use.
    /// </summary>
    public static class FirmwareManager
    {
        public static FirmwareCls[] Firmwares = new FirmwareCls[0];

        static FirmwareManager()
        {
            XMLFirmwareSimulator.Init();
        }
    }
}
