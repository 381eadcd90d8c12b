// Replacement for the app's token server and application server: starts the server on 127.0.0.1
// at the port given (default 10127) and runs until stopped.
using System;
using System.Threading;

namespace QuoteServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 10127;
            using (Server server = new Server(port).Start())
            {
                Console.WriteLine("QuoteServer listening on " + server.BaseUrl + " (token URL " + server.TokenUrl + ")");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
