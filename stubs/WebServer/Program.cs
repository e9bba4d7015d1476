// Stand-in for the game's web hosts (not the real service): the command line start.
using System;
using System.IO;
using System.Threading;

namespace WebHosts
{
    public static class Program
    {
        // WebServer.exe [--port N] [--sheets DIR]; port 8642 and the sheets/ folder beside the program by default.
        public static int Main(string[] args)
        {
            int port = 8642;
            string sheets = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sheets");
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out port))
                {
                    i++;
                }
                else if (args[i] == "--sheets" && i + 1 < args.Length)
                {
                    sheets = args[++i];
                }
                else
                {
                    Console.Error.WriteLine("usage: WebServer.exe [--port N] [--sheets DIR]");
                    return 2;
                }
            }

            WebServer server = new WebServer(port, sheets);
            server.Log = Console.Out;
            server.Start();
            Console.WriteLine("WebServer listening on 127.0.0.1:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
