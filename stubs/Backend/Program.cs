// Backend stand-in: the command line start. Runs BackendServer on 127.0.0.1 until Ctrl+C or SIGTERM.
// Usage: Backend --users FILE --data DIR [--port N] [--page-size N] [--locations FILE]
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Backend
{
    internal static class Program
    {
        const string Usage = "usage: Backend --users FILE --data DIR [--port N] [--page-size N] [--locations FILE]\n" +
            "  --users      JSON list of users (see users.example.json)\n" +
            "  --data       folder for the stored documents (one JSON file per user)\n" +
            "  --port       port on 127.0.0.1 (0 or none: a free one; the address is printed)\n" +
            "  --page-size  documents per page of the sync lists (default 100)\n" +
            "  --locations  weather locations file (default: the shipped locations.json)";

        static async Task<int> Main(string[] args)
        {
            string users = null, data = null, locations = null;
            int port = 0, pageSize = 100;

            for (int i = 0; i < args.Length; i++)
            {
                var value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--users": users = value; i++; break;
                    case "--data": data = value; i++; break;
                    case "--locations": locations = value; i++; break;
                    case "--port" when int.TryParse(value, out port) && port >= 0: i++; break;
                    case "--page-size" when int.TryParse(value, out pageSize) && pageSize > 0: i++; break;
                    default:
                        Console.Error.WriteLine(Usage);
                        return 2;
                }
            }

            if (users == null || data == null)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            var server = BackendServer.Start(users, data, port, pageSize, locations);
            Console.WriteLine("Backend stand-in listening on " + server.Url);

            var stop = new TaskCompletionSource();
            void OnSignal(PosixSignalContext context)
            {
                context.Cancel = true;
                stop.TrySetResult();
            }

            using var onInt = PosixSignalRegistration.Create(PosixSignal.SIGINT, OnSignal);
            using var onTerm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, OnSignal);
            await stop.Task;

            await server.DisposeAsync();
            return 0;
        }
    }
}
