namespace TALBEREL.Classes
{
    /// <summary>
    /// One port's level in a Digital.SetDigitalPort call.
    /// </summary>
    public class DigitalItem
    {
        public Digital.DigitalPortEnum Port;
        public bool Status;

        public DigitalItem(Digital.DigitalPortEnum port, bool status)
        {
            Port = port;
            Status = status;
        }
    }
}
