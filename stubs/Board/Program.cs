// Stand-in for the robot controller board: runs BoardServer and the camera's VideoServer, inputs come from standard input.
using System;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace Board
{
    public static class Program
    {
        const string HELP = "Inputs: adc <A0-A7> <0-4095> | digital <D0-D23> on|off | ping <distance> | i2c <address> <hex bytes...> | uart <index> <hex bytes...> | battery <volts> | temp <celsius> | help | quit";

        public static void Main(string[] args)
        {
            int port = 23;
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--port")
                    port = int.Parse(args[i + 1]);

            BoardServer board = new BoardServer(port);
            board.Start();
            VideoServer video = new VideoServer(24);
            video.Start();
            Console.WriteLine("Board on 127.0.0.1:{0}, video on 127.0.0.1:24. Type help for the inputs.", port);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (a.Length == 0)
                    continue;
                if (a[0] == "quit")
                    break;
                try
                {
                    if (!input(board, a))
                        Console.WriteLine(HELP);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: {0} {1}", ex.Message, HELP);
                }
            }

            // Without a quit (standard input closed) the board keeps running until it is killed.
            if (line == null)
                Thread.Sleep(Timeout.Infinite);
            video.Stop();
            board.Stop();
        }

        /// <summary>
        /// Sets one input; false for help and unknown commands.
        /// </summary>
        static bool input(BoardServer board, string[] a)
        {
            switch (a[0])
            {
                case "adc":
                    board.SetAdc(int.Parse(a[1].TrimStart('A', 'a')), int.Parse(a[2]));
                    return true;
                case "digital":
                    board.SetDigitalInput(int.Parse(a[1].TrimStart('D', 'd')), a[2] == "on");
                    return true;
                case "ping":
                    board.SetPingDistance(int.Parse(a[1]));
                    return true;
                case "i2c":
                    board.AddI2CInput(a[1].StartsWith("0x") ? Convert.ToByte(a[1], 16) : byte.Parse(a[1]), hex(a));
                    return true;
                case "uart":
                    board.AddUartInput(int.Parse(a[1]), hex(a));
                    return true;
                case "battery":
                    board.SetBatteryVoltage(decimal.Parse(a[1], CultureInfo.InvariantCulture));
                    return true;
                case "temp":
                    board.SetCpuTemperature(decimal.Parse(a[1], CultureInfo.InvariantCulture));
                    return true;
                default:
                    return false;
            }
        }

        static byte[] hex(string[] a)
        {
            return a.Skip(2).Select(m => Convert.ToByte(m, 16)).ToArray();
        }
    }
}
