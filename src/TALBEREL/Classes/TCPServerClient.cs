namespace TALBEREL.Classes
{
    /// <summary>
    /// A client connected to the TCPServer: its remote address and port, and its slot id.
    /// </summary>
    public class TCPServerClient
    {
        public string Address;
        public int Port;
        public int Index;

        public TCPServerClient(string address, int port, int index)
        {
            Address = address;
            Port = port;
            Index = index;
        }
    }
}
