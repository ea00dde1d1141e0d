// Stand-in for the board's camera: streams JPEG frames of a synthetic scene.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using StbImageWriteSharp;

namespace Board
{
    /// <summary>
    /// Streams to each client, about 10 times a second, a 320x240 JPEG of a 40x40 red square moving
    /// left to right across a dark background, in the framing of TALBEREL.EZBv4Video: a 4-byte
    /// little-endian length, then the JPEG bytes. Each client's stream starts with the square at
    /// the left edge (x 0, y 100) and moves it 8 pixels a frame, wrapping at the right edge.
    /// </summary>
    public sealed class VideoServer
    {
        const int Width = 320, Height = 240, Square = 40, Step = 8;

        readonly int _port;
        TcpListener _listener;
        volatile bool _running;

        public VideoServer(int port)
        {
            _port = port;
        }

        public void Start()
        {
            _listener = new TcpListener(IPAddress.Loopback, _port);
            _listener.Start();
            _running = true;
            new Thread(acceptClients) { IsBackground = true, Name = "VideoServer" }.Start();
        }

        public void Stop()
        {
            _running = false;
            _listener?.Stop();
        }

        void acceptClients()
        {
            try
            {
                while (_running)
                {
                    var client = _listener.AcceptTcpClient();
                    new Thread(() => streamTo(client)) { IsBackground = true, Name = "VideoClient" }.Start();
                }
            }
            catch (SocketException) { } // the listener was stopped
            catch (ObjectDisposedException) { }
        }

        void streamTo(TcpClient client)
        {
            Console.WriteLine("video: client connected");
            try
            {
                var stream = client.GetStream();
                for (int frame = 0; _running; frame++)
                {
                    var jpeg = drawFrame(frame * Step % (Width - Square), (Height - Square) / 2);
                    var header = new byte[4];
                    BinaryPrimitives.WriteInt32LittleEndian(header, jpeg.Length);
                    stream.Write(header);
                    stream.Write(jpeg);
                    Thread.Sleep(100);
                }
            }
            catch (IOException) { } // the client went away
            finally
            {
                client.Close();
                Console.WriteLine("video: client disconnected");
            }
        }

        static byte[] drawFrame(int squareX, int squareY)
        {
            var rgb = new byte[Width * Height * 3];
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    bool inSquare = x >= squareX && x < squareX + Square && y >= squareY && y < squareY + Square;
                    int i = (y * Width + x) * 3;
                    rgb[i] = (byte)(inSquare ? 220 : 20);
                    rgb[i + 1] = (byte)(inSquare ? 30 : 20);
                    rgb[i + 2] = (byte)(inSquare ? 30 : 30);
                }
            }
            using (var ms = new MemoryStream())
            {
                new ImageWriter().WriteJpg(rgb, Width, Height, ColorComponents.RedGreenBlue, ms, 80);
                return ms.ToArray();
            }
        }
    }
}
