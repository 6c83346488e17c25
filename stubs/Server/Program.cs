// Entry point of the stand-in API server: `dotnet run --project stubs/Server -- --urls https://127.0.0.1:5443
// [--data folder]`. Everything else is in StandInServer.
using System;
using Microsoft.Extensions.Hosting;

namespace StandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string url = "https://127.0.0.1:5443", data = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--urls") url = args[i + 1];
                if (args[i] == "--data") data = args[i + 1];
            }
            var app = StandInServer.Start(url, data);
            Console.WriteLine("Stand-in server listening on " + url);
            app.WaitForShutdown();
        }
    }
}
