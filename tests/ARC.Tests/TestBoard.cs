using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ARC;
using Board;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ARC.Tests
{
    /// <summary>
    /// The board stand-in on a free loopback port, with board 0 of TALBERELManager connected to it.
    /// </summary>
    public sealed class TestBoard : IDisposable
    {
        public readonly BoardServer Server;
        public readonly int Port;
        readonly ConcurrentQueue<string> _printed = new ConcurrentQueue<string>();

        public TestBoard(bool connect = true, int firstPort = 20000)
        {
            // A free port of the 10000 from firstPort.
            for (Port = Random.Shared.Next(firstPort, firstPort + 10000); ; Port = Random.Shared.Next(firstPort, firstPort + 10000))
            {
                Server = new BoardServer(Port) { Output = _printed.Enqueue };
                try
                {
                    Server.Start();
                    break;
                }
                catch (SocketException)
                {
                }
            }

            if (TALBERELManager.EZBs == null)
                TALBERELManager.Initalize();

            if (connect)
                TALBERELManager.EZBs[0].Connect("127.0.0.1:" + Port);
        }

        public string Address => "127.0.0.1:" + Port;

        /// <summary>
        /// Waits until the board has printed the line.
        /// </summary>
        public void Printed(string line)
        {
            Assert.True(SpinWait.SpinUntil(() => _printed.Contains(line), 5000), "the board did not print: " + line + "\nit printed: " + string.Join(" | ", _printed));
        }

        /// <summary>
        /// The lines the board has printed so far.
        /// </summary>
        public string[] Lines => _printed.ToArray();

        public void Dispose()
        {
            TALBERELManager.EZBs[0].Disconnect();
            Server.Stop();
        }
    }
}
