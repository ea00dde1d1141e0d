// Stand-in for the robot controller board: serves the SDK's wire protocol (src/TALBEREL/TALBEREL.cs) on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Board
{
    /// <summary>
    /// Keeps the board's port state, answers the SDK's requests from it and from the inputs set
    /// through the Set/Add methods, and writes one line to Output for each change it receives.
    /// While running it also announces itself once a second to the app's device scan (UDP port
    /// 4242 on 127.0.0.1).
    /// </summary>
    public sealed class BoardServer
    {
        /// <summary>
        /// The firmware this board reports: the v4.x/2 native firmware of the SDK's firmware table.
        /// </summary>
        public const uint FIRMWARE_ID = 2;
        const int PORTS = 24, SCAN_PORT = 4242;

        /// <summary>
        /// Where the change lines go; the console by default.
        /// </summary>
        public Action<string> Output = Console.WriteLine;

        readonly int _port;
        readonly object _lock = new object();
        readonly List<TcpClient> _clients = new List<TcpClient>();
        TcpListener _listener;
        UdpClient _udp;
        Timer _announce;
        volatile bool _running;

        readonly int[] _servo = new int[PORTS], _speed = new int[PORTS], _min = new int[PORTS], _max = new int[PORTS], _pwm = new int[PORTS];
        readonly bool[] _released = new bool[PORTS], _digital = new bool[PORTS];
        readonly int[] _adc = new int[8];
        readonly Dictionary<int, Queue<byte>> _i2cInput = new Dictionary<int, Queue<byte>>();
        readonly Dictionary<int, Queue<byte>> _uartInput = new Dictionary<int, Queue<byte>>();
        readonly Dictionary<string, string> _settings = new Dictionary<string, string>();
        int _distance, _audioBytes;
        decimal _battery = 7.4m, _temperature = 40m;

        public BoardServer(int port)
        {
            _port = port;
            for (int i = 0; i < PORTS; i++)
            {
                _min[i] = 1;
                _max[i] = 180;
                _released[i] = true;
            }
        }

        public void Start()
        {
            _listener = new TcpListener(IPAddress.Loopback, _port);
            _listener.Start();
            _running = true;
            new Thread(acceptClients) { IsBackground = true, Name = "BoardServer" }.Start();
            // The app's scan lists "type||name||address||port" and accepts types starting "EZ-B".
            _udp = new UdpClient();
            byte[] announcement = Encoding.ASCII.GetBytes("EZ-B||Board stand-in||127.0.0.1||" + _port);
            _announce = new Timer(o => announce(announcement), null, 0, 1000);
        }

        void announce(byte[] announcement)
        {
            try
            {
                _udp.Send(announcement, announcement.Length, "127.0.0.1", SCAN_PORT);
            }
            catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
            {
            }
        }

        public void Stop()
        {
            _running = false;
            _announce?.Dispose();
            _udp?.Dispose();
            _listener?.Stop();
            lock (_clients)
                foreach (TcpClient c in _clients)
                    c.Dispose();
        }

        #region Inputs
        /// <summary>
        /// The 12-bit reading (0..4095) of analog port A0..A7.
        /// </summary>
        public void SetAdc(int port, int value)
        {
            lock (_lock)
                _adc[port] = value;
        }

        public void SetDigitalInput(int port, bool value)
        {
            lock (_lock)
                _digital[port] = value;
        }

        /// <summary>
        /// The distance every ultrasonic sensor reads.
        /// </summary>
        public void SetPingDistance(int distance)
        {
            lock (_lock)
                _distance = distance;
        }

        /// <summary>
        /// Bytes the I2C device at address gives on the next reads.
        /// </summary>
        public void AddI2CInput(byte address, params byte[] data)
        {
            lock (_lock)
                foreach (byte b in data)
                    buffer(_i2cInput, address).Enqueue(b);
        }

        /// <summary>
        /// Bytes received by hardware UART index.
        /// </summary>
        public void AddUartInput(int index, params byte[] data)
        {
            lock (_lock)
                foreach (byte b in data)
                    buffer(_uartInput, index).Enqueue(b);
        }

        public void SetBatteryVoltage(decimal volts)
        {
            lock (_lock)
                _battery = volts;
        }

        public void SetCpuTemperature(decimal celsius)
        {
            lock (_lock)
                _temperature = celsius;
        }
        #endregion

        void acceptClients()
        {
            try
            {
                while (_running)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    lock (_clients)
                        _clients.Add(client);
                    new Thread(() => serve(client)) { IsBackground = true, Name = "BoardClient" }.Start();
                }
            }
            catch (SocketException)
            {
            }
        }

        void serve(TcpClient client)
        {
            try
            {
                StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII);
                StreamWriter writer = new StreamWriter(client.GetStream(), new ASCIIEncoding()) { AutoFlush = true, NewLine = "\n" };
                string line;
                while ((line = reader.ReadLine()) != null)
                    writer.WriteLine(answer(line));
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
            {
            }
            client.Dispose();
            lock (_clients)
                _clients.Remove(client);
        }

        string answer(string line)
        {
            string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            try
            {
                lock (_lock)
                {
                    string value = handle(a.Length == 0 ? string.Empty : a[0], a);
                    return value == null ? "ok" : "ok " + value;
                }
            }
            catch (Exception ex)
            {
                return "err " + ex.Message;
            }
        }

        /// <summary>
        /// Carries out one request; returns the answer's value, or null for none.
        /// </summary>
        string handle(string request, string[] a)
        {
            switch (request)
            {
                case "hello":
                    return FIRMWARE_ID.ToString();
                case "ping":
                    return null;
                case "servo":
                    for (int i = 1; i + 1 < a.Length; i += 2)
                    {
                        int p = port(a[i]), position = Math.Max(_min[p], Math.Min(_max[p], number(a[i + 1])));
                        if (_servo[p] != position || _released[p])
                            Output(string.Format("servo {0} = {1}", a[i], position));
                        _servo[p] = position;
                        _released[p] = false;
                    }
                    return null;
                case "servo-speed":
                    for (int i = 1; i + 1 < a.Length; i += 2)
                        change(_speed, port(a[i]), number(a[i + 1]), "servo {0} speed = {1}", a[i]);
                    return null;
                case "servo-limits":
                    for (int i = 1; i + 2 < a.Length; i += 3)
                    {
                        int p = port(a[i]), min = number(a[i + 1]), max = number(a[i + 2]);
                        if (_min[p] != min || _max[p] != max)
                            Output(string.Format("servo {0} limits = {1}..{2}", a[i], min, max));
                        _min[p] = min;
                        _max[p] = max;
                    }
                    return null;
                case "servo-release":
                    foreach (string s in a.Skip(1))
                    {
                        int p = port(s);
                        if (!_released[p])
                            Output(string.Format("servo {0} released", s));
                        _released[p] = true;
                    }
                    return null;
                case "servo-read":
                    return _servo[port(a[1])].ToString();
                case "digital":
                    for (int i = 1; i + 1 < a.Length; i += 2)
                    {
                        int p = port(a[i]);
                        bool on = a[i + 1] == "on";
                        if (_digital[p] != on)
                            Output(string.Format("digital {0} = {1}", a[i], a[i + 1]));
                        _digital[p] = on;
                    }
                    return null;
                case "digital-read":
                    return _digital[port(a[1])] ? "on" : "off";
                case "pwm":
                    for (int i = 1; i + 1 < a.Length; i += 2)
                        change(_pwm, port(a[i]), number(a[i + 1]), "pwm {0} = {1}", a[i]);
                    return null;
                case "pwm-read":
                    return _pwm[port(a[1])].ToString();
                case "adc":
                    if (a[1].Length != 2 || a[1][0] != 'A' || a[1][1] < '0' || a[1][1] > '7')
                        throw new Exception("unknown port " + a[1]);
                    return _adc[a[1][1] - '0'].ToString();
                case "distance":
                    port(a[1]);
                    port(a[2]);
                    return _distance.ToString();
                case "i2c-write":
                    Output(string.Format("i2c 0x{0:X2} <- {1}", number(a[1]), bytes(a, 2)));
                    return null;
                case "i2c-read":
                    return take(buffer(_i2cInput, number(a[1])), number(a[2]));
                case "i2c-clock":
                    setting("i2c clock", a[1]);
                    return null;
                case "serial":
                    port(a[1]);
                    Output(string.Format("serial {0} {1} <- {2}", a[1], a[2], bytes(a, 3)));
                    return null;
                case "serial-clock":
                    setting("serial clock " + a[1], a[2]);
                    return null;
                case "uart-init":
                    setting("uart " + a[1] + " baud", a[2]);
                    return null;
                case "uart-write":
                    Output(string.Format("uart {0} <- {1}", a[1], bytes(a, 2)));
                    return null;
                case "uart-available":
                    return buffer(_uartInput, number(a[1])).Count.ToString();
                case "uart-read":
                    return take(buffer(_uartInput, number(a[1])), number(a[2]));
                case "audio":
                    _audioBytes += Convert.FromBase64String(a.Length > 1 ? a[1] : string.Empty).Length;
                    return null;
                case "audio-end":
                    Output(string.Format("audio {0} bytes", _audioBytes));
                    _audioBytes = 0;
                    return null;
                case "battery":
                    return _battery.ToString(CultureInfo.InvariantCulture);
                case "temperature":
                    return _temperature.ToString(CultureInfo.InvariantCulture);
                case "lipo":
                    setting("lipo protection", a[1] + " at " + a[2] + " V");
                    return null;
                default:
                    throw new Exception("unknown request " + request);
            }
        }

        /// <summary>
        /// The index of digital port D0..D23.
        /// </summary>
        static int port(string name)
        {
            if (name.Length < 2 || name[0] != 'D' || !int.TryParse(name.Substring(1), out int p) || p < 0 || p >= PORTS)
                throw new Exception("unknown port " + name);
            return p;
        }

        static int number(string s)
        {
            return int.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The hex data at a[i] (none if missing), as bytes separated by spaces.
        /// </summary>
        static string bytes(string[] a, int i)
        {
            return BitConverter.ToString(Convert.FromHexString(a.Length > i ? a[i] : string.Empty)).Replace('-', ' ');
        }

        static Queue<byte> buffer(Dictionary<int, Queue<byte>> buffers, int key)
        {
            if (!buffers.TryGetValue(key, out Queue<byte> q))
                buffers[key] = q = new Queue<byte>();
            return q;
        }

        static string take(Queue<byte> q, int count)
        {
            List<byte> data = new List<byte>();
            while (data.Count < count && q.Count > 0)
                data.Add(q.Dequeue());
            return Convert.ToHexString(data.ToArray());
        }

        void change(int[] state, int p, int value, string format, string name)
        {
            if (state[p] != value)
                Output(string.Format(format, name, value));
            state[p] = value;
        }

        void setting(string name, string value)
        {
            if (!_settings.TryGetValue(name, out string old) || old != value)
                Output(name + " = " + value);
            _settings[name] = value;
        }
    }
}
