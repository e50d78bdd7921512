// Stand-in for the online game service, the content server and the match servers: the console program (stdin = the students).
using System;
using System.Threading;

namespace GameServices
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port = 8650;
            string content = null;
            for (int i = 0; i < args.Length; i += 2)
            {
                if (i + 1 < args.Length && args[i] == "--port" && int.TryParse(args[i + 1], out port)) continue;
                if (i + 1 < args.Length && args[i] == "--content") { content = args[i + 1]; continue; }
                Console.Error.WriteLine("usage: GameServices [--port 8650] [--content DIR]");
                return 2;
            }
            var server = new Server(Console.Out);
            server.Start(port, content);
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
            // End of input stops only the reading: CI and tests start the server with no input.
            new Thread(() => { string line; while ((line = Console.In.ReadLine()) != null) server.Command(line); }) { IsBackground = true }.Start();
            stop.Wait();
            server.Stop();
            return 0;
        }
    }
}
