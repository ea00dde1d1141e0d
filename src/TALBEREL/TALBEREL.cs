/*
 * Wire protocol between this SDK and a board (this project's own design).
 *
 * TCP, default port 23 (the camera streams separately on port 24). ASCII text, one line per
 * request and one line per answer, each ending in "\n"; a request waits for its answer before
 * the next is sent. An answer is "ok", optionally followed by a space and a value, or
 * "err <message>". Ports are written by name (D0..D23, A0..A7), addresses and numbers in decimal
 * (invariant culture), byte data as hex digits without spaces ("0A1B", empty for no bytes).
 *
 *   hello                              -> ok <firmware id>   first request after connecting
 *   ping                               -> ok                 keep-alive, every 2 seconds
 *   servo <port> <position> ...                              1..180, several pairs at once
 *   servo-speed <port> <speed> ...
 *   servo-limits <port> <min> <max> ...
 *   servo-release <port> ...
 *   servo-read <port>                  -> ok <position>
 *   digital <port> on|off ...
 *   digital-read <port>                -> ok on|off
 *   pwm <port> <0..100> ...
 *   pwm-read <port>                    -> ok <0..100>
 *   adc <port>                         -> ok <0..4095>       12-bit reading
 *   distance <trigger> <echo>          -> ok <distance>      ultrasonic ping sensor
 *   i2c-write <address> <hex>
 *   i2c-read <address> <count>         -> ok <hex>           at most count bytes
 *   i2c-clock <hz>
 *   serial <port> <baud> <hex>                               serial TX on a digital port
 *   serial-clock <baud> <clock>                              bit timing of one baud rate
 *   uart-init <index> <baud>                                 hardware UART
 *   uart-write <index> <hex>
 *   uart-available <index>             -> ok <count>
 *   uart-read <index> <count>          -> ok <hex>           at most count bytes
 *   audio <base64>                                           8-bit unsigned mono samples at
 *                                                            EZBv4Sound.AUDIO_SAMPLE_BITRATE,
 *                                                            sent in real time, 100 ms a line
 *   audio-end                                                the sound ended or was stopped
 *   battery                            -> ok <volts>
 *   temperature                        -> ok <celsius>
 *   lipo on|off <volts>                                      low battery shutdown
 * Requests with no listed answer are answered "ok". Virtual servo ports (V0..V99) live in the
 * SDK only and are never sent. A failed read or write, or no answer within 5 seconds, drops the
 * connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using FirmwareCls = TALBEREL.Firmware.FirmwareCls;
using FirmwareManager = TALBEREL.Firmware.FirmwareManager;

namespace TALBEREL
{
    /// <summary>
    /// One robot controller board: its connection, its log and its port objects.
    /// </summary>
    public class TALBEREL : DisposableBase
    {
        private const int DEFAULT_PORT = 23;

        public delegate void OnConnectionChange2Handler(TALBEREL sender, bool isConnected);
        public event OnConnectionChange2Handler OnConnectionChange2;

        private class Link
        {
            public TcpClient Client;
            public StreamReader Reader;
            public StreamWriter Writer;
        }

        private volatile Link _link;
        private readonly object _ioLock = new object();
        private readonly StringBuilder _log = new StringBuilder();
        private readonly HashSet<int> _usedRandoms = new HashSet<int>();
        private readonly Timer _keepAlive;
        private int _pinging;
        private SpeechSynth _speechSynth;

        public string Name { get; private set; }
        public string ConnectedEndPointAddress { get; set; } = string.Empty;
        public bool VerboseLogging { get; set; }
        public bool IsConnected { get { return _link != null; } }

        /// <summary>
        /// The firmware the connected board reported; before the first connection an entry with no
        /// board, which answers every capability as supported.
        /// </summary>
        public FirmwareCls Firmware { get; private set; } = new FirmwareCls() { FirmwareName = "Not connected" };

        public Servo Servo { get; private set; }
        public Digital Digital { get; private set; }
        public ADC ADC { get; private set; }
        public PWM PWM { get; private set; }
        public HC_SR04 HC_SR04 { get; private set; }
        public I2C I2C { get; private set; }
        public Uart Uart { get; private set; }
        public EZBv4Sound SoundV4 { get; private set; }
        public MusicSynth MusicSynth { get; private set; }
        public EZBv4Manager EZBv4Manager { get; private set; }

        /// <summary>
        /// Created on first use, because it starts the platform's speech engine.
        /// </summary>
        public SpeechSynth SpeechSynth
        {
            get { return LazyInitializer.EnsureInitialized(ref _speechSynth, () => new SpeechSynth(this)); }
        }

        public TALBEREL(string name, int index)
        {
            Name = name;
            Servo = new Servo(this);
            Digital = new Digital(this);
            ADC = new ADC(this);
            PWM = new PWM(this);
            HC_SR04 = new HC_SR04(this);
            I2C = new I2C(this);
            Uart = new Uart(this);
            SoundV4 = new EZBv4Sound(this);
            MusicSynth = new MusicSynth(this);
            EZBv4Manager = new EZBv4Manager(this);
            _keepAlive = new Timer(o => keepAlive(), null, 2000, 2000);
        }

        protected override void DisposeOverride()
        {
            _keepAlive.Dispose();
            Disconnect();
            if (_speechSynth != null)
                _speechSynth.Dispose();
        }

        #region Connection
        /// <summary>
        /// Connects to "host" or "host:port" (port 23 when none is given). A failure is logged and
        /// leaves the board disconnected; nothing is thrown.
        /// </summary>
        public void Connect(string address)
        {
            Disconnect();
            TcpClient client = new TcpClient();
            try
            {
                string host = address.Trim();
                int port = DEFAULT_PORT;
                int colon = host.LastIndexOf(':');
                if (colon > 0)
                {
                    port = Convert.ToInt32(host.Substring(colon + 1));
                    host = host.Substring(0, colon);
                }

                if (!client.ConnectAsync(host, port).Wait(5000))
                    throw new TimeoutException("No answer from " + address);
                client.NoDelay = true;
                client.ReceiveTimeout = 5000;
                client.SendTimeout = 5000;

                Link link = new Link() { Client = client, Reader = new StreamReader(client.GetStream(), Encoding.ASCII) };
                link.Writer = new StreamWriter(client.GetStream(), new ASCIIEncoding()) { AutoFlush = true, NewLine = "\n" };
                link.Writer.WriteLine("hello");
                string answer = link.Reader.ReadLine();
                if (answer == null || !answer.StartsWith("ok "))
                    throw new Exception("Not a board: " + answer);

                uint firmwareId = Convert.ToUInt32(answer.Substring(3));
                Firmware = FirmwareManager.Firmwares.FirstOrDefault(m => m.FirmwareId == firmwareId) ?? new FirmwareCls() { FirmwareId = firmwareId, FirmwareName = "Unknown firmware " + firmwareId };
                ConnectedEndPointAddress = address;
                _link = link;
            }
            catch (Exception ex)
            {
                client.Dispose();
                Log(true, "Unable to connect to {0}: {1}", address, ex.GetBaseException().Message);
                return;
            }
            Log(false, "Connected to {0} ({1})", address, Firmware.FirmwareName);
            OnConnectionChange2?.Invoke(this, true);
        }

        public void Disconnect()
        {
            SoundV4.Stop();
            if (drop(_link))
            {
                Log(false, "Disconnected from {0}", ConnectedEndPointAddress);
                OnConnectionChange2?.Invoke(this, false);
            }
        }

        /// <summary>
        /// True when the board answers; a board that does not is disconnected.
        /// </summary>
        public bool PingController()
        {
            if (!IsConnected)
                return false;
            try
            {
                Request("ping");
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void keepAlive()
        {
            if (Interlocked.Exchange(ref _pinging, 1) == 1)
                return;
            PingController();
            _pinging = 0;
        }

        /// <summary>
        /// Closes the link if it is still the current one; true only for the call that closed it.
        /// </summary>
        private bool drop(Link link)
        {
            if (link == null || Interlocked.CompareExchange(ref _link, null, link) != link)
                return false;
            link.Client.Dispose();
            return true;
        }

        /// <summary>
        /// Sends one request line and returns the value of its "ok" answer. Throws when not
        /// connected, when the board answers "err", and when the connection is lost (which also
        /// raises OnConnectionChange2 with false).
        /// </summary>
        internal string Request(string line)
        {
            Link link;
            string answer = null;
            Exception failure = null;
            lock (_ioLock)
            {
                link = _link;
                if (link == null)
                    throw new Exception(string.Format("Not connected to {0}", Name));
                try
                {
                    link.Writer.WriteLine(line);
                    answer = link.Reader.ReadLine();
                    if (answer == null)
                        throw new IOException("The board closed the connection");
                }
                catch (Exception ex) when (ex is IOException || ex is SocketException || ex is ObjectDisposedException)
                {
                    failure = ex;
                }
            }

            if (failure != null)
            {
                if (drop(link))
                {
                    Log(true, "Connection to {0} lost: {1}", ConnectedEndPointAddress, failure.Message);
                    OnConnectionChange2?.Invoke(this, false);
                }
                throw new Exception(string.Format("Connection to {0} lost: {1}", Name, failure.Message));
            }

            if (VerboseLogging && line != "ping")
                Log(false, "{0} -> {1}", line.Length > 60 ? line.Substring(0, 60) + "..." : line, answer);
            if (answer.StartsWith("err"))
                throw new Exception(string.Format("{0}: {1}", Name, answer.Substring(3).Trim()));
            return answer.Length > 3 ? answer.Substring(3) : string.Empty;
        }

        /// <summary>
        /// Sends a request that answers nothing, as the port writes that go on while the board is
        /// away: with no connection, or once it is lost, the write is logged and dropped.
        /// </summary>
        internal void Send(string line)
        {
            try
            {
                Request(line);
            }
            catch (Exception ex) when (!IsConnected)
            {
                Log(true, "{0} not sent: {1}", line, ex.Message);
            }
        }
        #endregion

        #region Log
        /// <summary>
        /// Adds a time-stamped line to the log. The text is a format string when args are given.
        /// </summary>
        public void Log(bool isError, string txt, params object[] args)
        {
            string line = args == null || args.Length == 0 ? txt : string.Format(txt, args);
            lock (_log)
                _log.AppendFormat("{0:HH:mm:ss} {1}{2}", DateTime.Now, isError ? "Error: " : string.Empty, line).AppendLine();
        }

        public void ClearLog()
        {
            lock (_log)
                _log.Clear();
        }

        /// <summary>
        /// The whole log since it was last cleared, oldest line first.
        /// </summary>
        public string GetLastErrorMsg
        {
            get
            {
                lock (_log)
                    return _log.ToString();
            }
        }
        #endregion

        #region Random
        /// <summary>
        /// A random number from min up to, but not including, max (min itself when they are equal).
        /// </summary>
        public int GetRandomNumber(int min, int max)
        {
            return Random.Shared.Next(min, max);
        }

        /// <summary>
        /// A random number from min to max, both included, that this method has not returned before
        /// within that range; once every number of the range was returned, they all count as new.
        /// </summary>
        public int GetRandomUniqueNumber(int min, int max)
        {
            lock (_usedRandoms)
            {
                if (_usedRandoms.Count(m => m >= min && m <= max) > max - min)
                    _usedRandoms.RemoveWhere(m => m >= min && m <= max);
                int n;
                do
                    n = Random.Shared.Next(min, max + 1);
                while (_usedRandoms.Contains(n));
                _usedRandoms.Add(n);
                return n;
            }
        }
        #endregion

        #region Wire helpers
        internal static string Hex(byte[] data)
        {
            return Convert.ToHexString(data ?? new byte[0]);
        }

        internal static byte[] FromHex(string hex)
        {
            return Convert.FromHexString(hex.Trim());
        }
        #endregion
    }
}
