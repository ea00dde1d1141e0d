// Stand-in for the cloud web service: runs CloudServer; "newer <fileId>" on standard input makes a server copy newer.
using System;
using System.Threading;

namespace Cloud
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int at = Array.IndexOf(args, "--port");
            int port = at >= 0 ? int.Parse(args[at + 1]) : 8080;
            CloudServer cloud = new CloudServer(port);
            cloud.Start();
            Console.WriteLine("Cloud on http://127.0.0.1:{0}/ (data: {1}). Inputs: newer <fileId> | quit", port, cloud.DataFolder);

            // Without a quit (standard input closed) the service keeps running until it is killed.
            for (string line; (line = Console.ReadLine()) != "quit";)
            {
                if (line == null)
                    Thread.Sleep(Timeout.Infinite);
                string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    if (a.Length > 0)
                        cloud.MakeNewer(a[0] == "newer" ? int.Parse(a[1]) : throw new FormatException());
                }
                catch (Exception)
                {
                    Console.WriteLine("Inputs: newer <fileId> (the server copy of that project, named in projects.txt, becomes newer) | quit");
                }
            }
            cloud.Stop();
        }
    }
}
