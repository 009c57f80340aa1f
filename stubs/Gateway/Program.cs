// Stand-in for the game's own server, started from the command line: runs Gateway.Server until Enter or Ctrl+C.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Gateway
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var server = new Server();
            server.Log = Console.Out;
            server.Start();
            Console.WriteLine("Gateway stand-in listening on " + server.Prefix + " (Enter or Ctrl+C stops it)");

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            // Enter stops; a closed stdin (EOF) leaves it running until Ctrl+C or kill.
            Task.Run(() => { if (Console.ReadLine() != null) stop.Set(); });
            stop.Wait();
            server.Stop();
            return 0;
        }
    }
}
