// Entry point of the host example: `dotnet run --project stubs/Phone -- --server 127.0.0.1:5443
// [--data folder]`. Prints the screen, then reads one command a line from standard input and prints
// the screen after each (see PhoneHost.Commands).
using System;
using System.IO;

namespace Phone
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string server = null, data = Path.Combine(Path.GetTempPath(), "phone-data");
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--server") server = args[i + 1];
                if (args[i] == "--data") data = args[i + 1];
            }
            if (server == null)
            {
                Console.Error.WriteLine("usage: Phone --server <ip:port> [--data <folder>]");
                return 2;
            }
            var phone = new PhoneHost();
            try
            {
                Console.WriteLine(phone.Start(server, data));
            }
            catch (Exception error)
            {
                Console.WriteLine("error: " + error);
                return 1;
            }
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    string screen = phone.Execute(line);
                    if (screen == null)
                        break;
                    Console.WriteLine(screen);
                    if (phone.AppEnded)
                    {
                        Console.WriteLine("The app has exited: no activity is left. Session ended.");
                        break;
                    }
                }
                catch (Exception error)
                {
                    Console.WriteLine("error: " + error);
                }
            }
            return 0;
        }
    }
}
