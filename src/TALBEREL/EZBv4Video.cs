using System;
using System.Buffers.Binary;
using System.Net.Sockets;
using System.Threading;

namespace TALBEREL
{
    /// <summary>
    /// Receives the board's camera stream. Framing: once connected, the board sends each frame as
    /// a 4-byte little-endian length followed by that many bytes of one JPEG image, until either
    /// side closes the connection.
    /// </summary>
    public class EZBv4Video : DisposableBase
    {
        public delegate void OnImageDataReadyHandler(byte[] data);
        public event OnImageDataReadyHandler OnImageDataReady;

        public delegate void OnStopHandler();
        public event OnStopHandler OnStop;

        private TcpClient _client;

        public bool IsRunning => _client != null;

        /// <summary>
        /// Connects to port on the host part of address ("host" or "host:port") and raises
        /// OnImageDataReady for each frame from a reader thread. Connection errors are thrown.
        /// </summary>
        public void Start(TALBEREL talberel, string address, int port)
        {
            if (IsRunning) return;
            var client = new TcpClient();
            try
            {
                client.Connect(address.Split(':')[0], port);
            }
            catch
            {
                client.Dispose();
                throw;
            }
            _client = client;
            var thread = new Thread(() => readFrames(client));
            thread.Name = "EZBv4Video";
            thread.IsBackground = true;
            thread.Start();
        }

        private void readFrames(TcpClient client)
        {
            try
            {
                var stream = client.GetStream();
                var header = new byte[4];
                while (_client == client)
                {
                    stream.ReadExactly(header);
                    var frame = new byte[BinaryPrimitives.ReadInt32LittleEndian(header)];
                    stream.ReadExactly(frame);
                    OnImageDataReady?.Invoke(frame);
                }
            }
            catch (Exception)
            {
                // The stream ended, was closed by Stop, or sent a bad length.
            }
            if (Interlocked.CompareExchange(ref _client, null, client) == client)
            {
                client.Close();
                OnStop?.Invoke();
            }
        }

        /// <summary>
        /// Closes the stream and raises OnStop once; does nothing when not running.
        /// </summary>
        public void Stop()
        {
            var client = Interlocked.Exchange(ref _client, null);
            if (client == null) return;
            client.Close();
            OnStop?.Invoke();
        }

        protected override void DisposeOverride()
        {
            Stop();
        }
    }
}
