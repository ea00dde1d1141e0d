using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Text;

using TALBEREL.Classes;

namespace TALBEREL
{
    /// <summary>
    /// Accepts up to 64 clients, each on its own thread. A client's slot index in _tcpClientList is
    /// the id passed to every handler.
    /// </summary>
    public class TCPServer : DisposableBase
    {
        private TALBEREL _talberel;
        
        private TcpListener _tcpListener;
        private Thread _listenThread;
        private bool _isRunning = false;

        /// <summary>
        /// A slot is reused once it is null or its client is no longer Connected.
        /// </summary>
        private TcpClient[] _tcpClientList = new TcpClient[64];
        private int _port = 22;

        public TcpClient[] GetClients
        {
            get { return _tcpClientList; }
        }

        public delegate void OnCommandReceivedHandler(string command, NetworkStream clientStream, int id);
        public event OnCommandReceivedHandler OnCommandReceived;

        public delegate void OnConnectionHandler(TcpClient tcpClient, NetworkStream clientStream, int id);
        public event OnConnectionHandler OnConnection;

        public delegate void OnByteReceivedHandler(byte data, NetworkStream clientStream, int id);
        public event OnByteReceivedHandler OnByteReceived;


        /// <summary>
        /// When set to any string, connected clients will be required to append #PW=<yourPassword> before
        /// executing any other command. No password is required for command GET IP
        /// </summary>
        public string TCPPassword { get; set; }

        /// <summary>
        /// Determines if the server is currently running
        /// </summary>
        public bool IsRunning
        {
            get {
                return _isRunning;
            }
        }

        /// <summary>
        /// Check the listening port
        /// </summary>
        public int Port
        {
            get
            {
                return _port;
            }
        }


        /// <summary>
        /// When set to true, the TCP server will wait for incoming IP connections
        /// before processing data. Please refer to OnConnection for processing
        /// the data. (DEFAULT: FALSE)
        /// </summary>
        public bool HandleTCPClientRequestsManually { get; set; }


        public TCPServer(TALBEREL talberel)
        {
            _talberel = talberel;
        }

		/// <summary>
		/// Start the current TCP server on the provided port
		/// </summary>
		/// <param name="port"></param>
		public void Start(int port)
        {
            // Restarting first closes all clients and the old listener, then binds the new port.
            if (_isRunning)
                Stop();

            _port = port;
            _tcpListener = new TcpListener(IPAddress.Any, _port);
            _listenThread = new Thread(new ThreadStart(listenForClients));
            _listenThread.Name = "TCP Server for " + _talberel.Name;
            _listenThread.Start();
            // This is set after the thread starts. Client loops exit once Stop clears it.
            _isRunning = true;
            _talberel.Log(false, "TCP Server started on {0}", port);

        }

        protected override void DisposeOverride()
        {
            Stop();
        }

        public void Stop()
        {
            // Clients are closed first, then the listener, which ends the accept loop in
            // listenForClients.
            DisconnectClients();

            if (_tcpListener != null)
                _tcpListener.Stop();
            _tcpListener = null;

            _listenThread = null;

            _isRunning = false;
            _talberel.Log(false, "TCP Server stopped");
        }

        /// <summary>
        /// Returns an array of TCP CLient connections 
        /// </summary>
        /// <returns></returns>
        public Classes.TCPServerClient[] GetConnectedClients()
        {
            var clientsToReturn = new System.Collections.Generic.List<Classes.TCPServerClient>();
            for (var i = 0; i < _tcpClientList.Length; i++)
            {
                if (_tcpClientList[i] != null && _tcpClientList[i].Connected)
                {
                    clientsToReturn.Add(new Classes.TCPServerClient(((System.Net.IPEndPoint)_tcpClientList[i].Client.RemoteEndPoint).Address.ToString(), ((System.Net.IPEndPoint)_tcpClientList[i].Client.RemoteEndPoint).Port, i));
                }
            }
            return clientsToReturn.ToArray();
        }

        /// <summary>
        /// Allows you to close a specific TCP client by its returned ID
        /// </summary>
        /// <param name="id"></param>
        public void CloseClientById(int id)
        {
            // The id must be 0..63. Other values throw IndexOutOfRangeException.
            if (_tcpClientList[id] != null && _tcpClientList[id].Connected)
                _tcpClientList[id].Close();
        }

        /// <summary>
        /// Disconnect all clients
        /// </summary>
        public void DisconnectClients()
        {
            // Closed clients stay in their slots. They count as free because Connected turns
            // false.
            foreach (var tcpClient in _tcpClientList)
                if (tcpClient != null && tcpClient.Connected)
                    tcpClient.Close();
        }

        /// <summary>
        /// Starts the listener and accepts clients into free slots, each on its own thread
        /// </summary>
        private void listenForClients()
        {
            try
            {
                _tcpListener.Start();

                // Runs until Stop stops the listener.
                while (_listenThread.ThreadState == ThreadState.Running)
                {
                    // Find an available client slot
						
                    int idNum = 0;
                    for (; idNum < _tcpClientList.Length; idNum++)
                    {
                        if (_tcpClientList[idNum] == null || !_tcpClientList[idNum].Connected)
                        {
                            break;
                        }
                    }
					
                    // Check to see if no slot if open
                    if (idNum == _tcpClientList.Length)
                    {
                        continue;
                    }

                    // Blocks until a client connects. The slot found above is filled only then.
                    _tcpClientList[idNum] = _tcpListener.AcceptTcpClient();
                    _talberel.Log(false, "TCP Connection from: {0}", ((System.Net.IPEndPoint)_tcpClientList[idNum].Client.RemoteEndPoint).Address);
                    Thread t = new Thread(new ParameterizedThreadStart(handleClientScriptCommand));
                    // The client and its slot id travel to the handler thread together.
                    t.Start(new clientVariables(_tcpClientList[idNum], idNum));
                }
            }
            catch (ThreadAbortException ex)
            {
                _talberel.Log(false, "TCP Server: Stopped");
            }
            catch (Exception ex)
            {
                _talberel.Log(false, "TCP Server: {0}", ex.Message);
                return;
            }
        }

        internal class clientVariables
        {
            public TcpClient TcpClient;
            public int Id;

            public clientVariables(TcpClient tcpClient, int id)
            {
                TcpClient = tcpClient;
                Id = id;
            }
        }

        private void handleClientScriptCommand(Object clientObject)
        {
            var client = ((clientVariables)clientObject).TcpClient;
            var id = ((clientVariables)clientObject).Id;
            NetworkStream clientStream = ((clientVariables)clientObject).TcpClient.GetStream();

            try
            {
                // In manual mode OnConnection owns the stream. This method returns without reading
                // from it or closing it. Without a handler, the throw is logged and the socket
                // closed.
                if (HandleTCPClientRequestsManually)
                {
                    if (OnConnection != null)
                        OnConnection(client, clientStream, id);
                    else
                        throw new Exception("You have HandleTCPCleitnRequestsManually enabled but not using the OnConnection event. Think about that! :)");

                    return;
                }

                if (OnConnection != null)
                    OnConnection(client, clientStream, id);
                    
                StringBuilder userInput = new StringBuilder();

                while (_isRunning)
                {
                    // Read client stream
                    var data = clientStream.ReadByte();

                    // If -1 then we've stopped reading data (for some reason?),
                    // so throw an exception which will close the socket
                    if (data == -1)
                    {
                        // ReadByte returns -1 at end of stream. Throwing sends this to the
                        // log-and-close path below.
                        throw new Exception("Disconnected by remote host");
                    }

                    if (OnCommandReceived != null)
                    {
                        // Only printable ASCII 32..126 is kept, so a CR before the LF is dropped
                        // and CRLF gives the same command as LF.
                        if (data >= 32 && data <= 126)
                        {
                            userInput.Append((char)data);
                        }
                        // Backspace (8) removes the last kept character and sends a space then a
                        // backspace back to the client.
                        if (data == 8 && userInput.Length > 0)
                        {
                            userInput.Length--;
                            clientStream.WriteByte((byte)32);
                            clientStream.WriteByte((byte)8); 
                        }
                        // This should never, ever happen. Any command of these length is most likely DOS
                        // from end user that can be fairly easily performed via telnet
                        if (userInput.Length >= 2048)
                        {
                            throw new Exception("Disconnecting! Client has sent more than 2048 " +
                                                "bytes as a single command line. This may be a DoS attack " +
                                                "or bad programming from client");
                        }

                        // ENTER
                        if (data == 10)
                        {
                            OnCommandReceived(userInput.ToString(), clientStream, id);
                            userInput.Length = 0;
                        }
                    }

                    // Always give user option to handle byte manually
                    if (OnByteReceived != null)
                        OnByteReceived((byte)data, clientStream, id);
                }
            }
            catch (Exception e)
            {
                // Any exception, including a disconnect or a handler error, is logged with the
                // slot id, then the socket is closed.
                _talberel.Log(false, "TCP Server TTY{0}: {1}", id, e.Message);
            }

            // Close client socket and remove for available connections
            client.Close();
        }
    }
}
