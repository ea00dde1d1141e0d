using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TALBEREL.Classes;

namespace TALBEREL
{
    /// <summary>
    /// Hobby servos on the board's digital ports, plus virtual ports that exist only here. The SDK
    /// keeps every port's position, speed, limits and fine-tune offset, so positions can be set and
    /// read while disconnected; they reach the board only while it is connected.
    /// </summary>
    public class Servo
    {
        public const int SERVO_MIN = 1;
        public const int SERVO_MAX = 180;
        public const int SERVO_CENTER = 90;

        /// <summary>
        /// D0..D23 are the board's digital ports (same numbers as Digital.DigitalPortEnum), V0..V99
        /// virtual servos, NA no port (ignored when set, 0 when read).
        /// </summary>
        public enum ServoPortEnum
        {
            D0, D1, D2, D3, D4, D5, D6, D7, D8, D9, D10, D11, D12, D13, D14, D15, D16, D17, D18, D19, D20, D21, D22, D23,
            V0, V1, V2, V3, V4, V5, V6, V7, V8, V9, V10, V11, V12, V13, V14, V15, V16, V17, V18, V19,
            V20, V21, V22, V23, V24, V25, V26, V27, V28, V29, V30, V31, V32, V33, V34, V35, V36, V37, V38, V39,
            V40, V41, V42, V43, V44, V45, V46, V47, V48, V49, V50, V51, V52, V53, V54, V55, V56, V57, V58, V59,
            V60, V61, V62, V63, V64, V65, V66, V67, V68, V69, V70, V71, V72, V73, V74, V75, V76, V77, V78, V79,
            V80, V81, V82, V83, V84, V85, V86, V87, V88, V89, V90, V91, V92, V93, V94, V95, V96, V97, V98, V99,
            NA
        }

        private const int PORTS = (int)ServoPortEnum.NA;
        private const int HARDWARE_PORTS = (int)ServoPortEnum.V0;

        private readonly TALBEREL _talberel;
        private readonly int[] _position = new int[PORTS];
        private readonly int[] _speed = new int[PORTS];
        private readonly int[] _min = new int[PORTS];
        private readonly int[] _max = new int[PORTS];
        private readonly int[] _fineTune = new int[PORTS];
        private readonly bool[] _released = new bool[PORTS];

        internal Servo(TALBEREL talberel)
        {
            _talberel = talberel;
            for (int i = 0; i < PORTS; i++)
            {
                _min[i] = SERVO_MIN;
                _max[i] = SERVO_MAX;
                _released[i] = true;
            }
        }

        private static int index(ServoPortEnum port)
        {
            if (port < 0 || port >= ServoPortEnum.NA)
                throw new Exception("Unknown servo port: " + port);
            return (int)port;
        }

        /// <summary>
        /// Sends "command port values..." for the hardware ports among ports, if connected. A
        /// connection lost meanwhile makes it a change kept here only, like one made offline.
        /// </summary>
        private void send(string command, IEnumerable<ServoPortEnum> ports, Func<int, string> values)
        {
            StringBuilder sb = new StringBuilder(command);
            bool any = false;
            lock (_position)
                foreach (ServoPortEnum port in ports)
                    if (port != ServoPortEnum.NA && index(port) < HARDWARE_PORTS)
                    {
                        sb.Append(' ').Append(port).Append(' ').Append(values((int)port));
                        any = true;
                    }
            try
            {
                if (any && _talberel.IsConnected)
                    _talberel.Request(sb.ToString().TrimEnd());
            }
            catch (Exception) when (!_talberel.IsConnected)
            {
            }
        }

        private IEnumerable<ServoPortEnum> allPorts()
        {
            for (int i = 0; i < PORTS; i++)
                yield return (ServoPortEnum)i;
        }

        /// <summary>
        /// The last position set (0 before the first), without the fine-tune offset.
        /// </summary>
        public int GetServoPosition(ServoPortEnum port)
        {
            if (port == ServoPortEnum.NA)
                return 0;
            lock (_position)
                return _position[index(port)];
        }

        /// <summary>
        /// The position the board holds now; virtual ports answer their last position.
        /// </summary>
        public int GetServoPositionRealtime(ServoPortEnum port)
        {
            int i = index(port);
            if (i >= HARDWARE_PORTS)
                return GetServoPosition(port);
            return Convert.ToInt32(_talberel.Request("servo-read " + port)) - GetServoFineTune(port);
        }

        public void SetServoPosition(ServoPortEnum port, int position)
        {
            SetServoPosition(new ServoPositionItem(port, position));
        }

        /// <summary>
        /// Sets several servos in one request. Each position is kept within the port's limits;
        /// items with a speed of 0 or more also set the speed first.
        /// </summary>
        public void SetServoPosition(params ServoPositionItem[] items)
        {
            List<ServoPortEnum> ports = new List<ServoPortEnum>();
            List<ServoPortEnum> speeds = new List<ServoPortEnum>();
            lock (_position)
                foreach (ServoPositionItem item in items)
                {
                    if (item.Port == ServoPortEnum.NA)
                        continue;
                    int i = index(item.Port);
                    _position[i] = Math.Max(_min[i], Math.Min(_max[i], item.Position));
                    _released[i] = false;
                    ports.Add(item.Port);
                    if (item.Speed >= 0)
                    {
                        _speed[i] = item.Speed;
                        speeds.Add(item.Port);
                    }
                }
            send("servo-speed", speeds, i => _speed[i].ToString());
            send("servo", ports, i => Math.Max(SERVO_MIN, Math.Min(SERVO_MAX, _position[i] + _fineTune[i])).ToString());
        }

        public int GetServoSpeed(ServoPortEnum port)
        {
            if (port == ServoPortEnum.NA)
                return 0;
            lock (_position)
                return _speed[index(port)];
        }

        public void SetServoSpeed(ServoPortEnum port, int speed)
        {
            if (port == ServoPortEnum.NA)
                return;
            lock (_position)
                _speed[index(port)] = speed;
            send("servo-speed", new[] { port }, i => speed.ToString());
        }

        public void SetServoMin(ServoPortEnum port, int position)
        {
            if (port == ServoPortEnum.NA)
                return;
            lock (_position)
                _min[index(port)] = position;
            send("servo-limits", new[] { port }, limits);
        }

        public void SetServoMax(ServoPortEnum port, int position)
        {
            if (port == ServoPortEnum.NA)
                return;
            lock (_position)
                _max[index(port)] = position;
            send("servo-limits", new[] { port }, limits);
        }

        public void ResetServoMinLimits()
        {
            lock (_position)
                Array.Fill(_min, SERVO_MIN);
            send("servo-limits", allPorts(), limits);
        }

        public void ResetServoMaxLimits()
        {
            lock (_position)
                Array.Fill(_max, SERVO_MAX);
            send("servo-limits", allPorts(), limits);
        }

        private string limits(int i)
        {
            return _min[i] + " " + _max[i];
        }

        /// <summary>
        /// The offset added to every position sent to the port, to trim a servo's centre.
        /// </summary>
        public int GetServoFineTune(ServoPortEnum port)
        {
            if (port == ServoPortEnum.NA)
                return 0;
            lock (_position)
                return _fineTune[index(port)];
        }

        public void SetServoFineTune(ServoPortEnum port, int value)
        {
            if (port == ServoPortEnum.NA)
                return;
            lock (_position)
                _fineTune[index(port)] = value;
        }

        public void ResetServoFineTune()
        {
            lock (_position)
                Array.Clear(_fineTune);
        }

        /// <summary>
        /// True until the port is set again after a release, and for ports never set.
        /// </summary>
        public bool IsServoReleased(ServoPortEnum port)
        {
            if (port == ServoPortEnum.NA)
                return true;
            lock (_position)
                return _released[index(port)];
        }

        /// <summary>
        /// Stops driving the servos, so they can be moved by hand.
        /// </summary>
        public void ReleaseServo(params ServoPortEnum[] ports)
        {
            lock (_position)
                foreach (ServoPortEnum port in ports)
                    if (port != ServoPortEnum.NA)
                        _released[index(port)] = true;
            send("servo-release", ports, i => string.Empty);
        }

        public void ReleaseAllServos()
        {
            ReleaseServo(allPorts().ToArray());
        }
    }
}
