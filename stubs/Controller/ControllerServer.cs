// Automation controller stand-in: the pool automation controller on the user's network (heater,
// pump program, SWG), as an ASP.NET Core minimal API bound to 127.0.0.1 only, its state in memory.
// GET /info, /heater?state=0..2, /pump?program=0..3 and /swg?percent=0..100 each answer the whole
// state as AutomationControllerViewModel parses it; a value out of range answers 400.
// Usage: Controller [--port N]   (0 or none: a free port; the address is printed)
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Controller
{
    public class ControllerState
    {
        public int HeaterState { get; set; }
        public double HeaterTemp { get; set; } = 82;
        public int SystemMode { get; set; }
        public int PumpProgram { get; set; } = 1;
        public int SwgPercent { get; set; } = 40;
        public int SwgCycleTimeOn { get; set; } = 4;
        public int SwgCycleTime { get; set; } = 10;
        public double CurrentTemp { get; set; } = 78.5;
        public string PoolMathUserId { get; set; } = "";
        public int CurrentMinOfDay => (int)DateTime.Now.TimeOfDay.TotalMinutes;
        public object[] Schedules { get; set; } = new object[0];
    }

    public sealed class ControllerServer : IAsyncDisposable
    {
        readonly WebApplication app;

        public ControllerState State { get; } = new ControllerState();

        /// <summary>
        /// Base address, e.g. http://127.0.0.1:5090 (no trailing slash).
        /// </summary>
        public string Url { get; private set; }

        ControllerServer(int port)
        {
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { Args = Array.Empty<string>() });
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
            app = builder.Build();
            app.MapGet("/info", () => Answer());
            app.MapGet("/heater", (int state) => Set(state, 2, () => State.HeaterState = state));
            app.MapGet("/pump", (int program) => Set(program, 3, () => State.PumpProgram = program));
            app.MapGet("/swg", (int percent) => Set(percent, 100, () => State.SwgPercent = percent));
        }

        /// <summary>
        /// Starts the stand-in on 127.0.0.1:port (0: a free port, see Url).
        /// </summary>
        public static ControllerServer Start(int port = 0)
        {
            var server = new ControllerServer(port);
            server.app.StartAsync().GetAwaiter().GetResult();
            server.Url = server.app.Urls.First().TrimEnd('/');
            return server;
        }

        IResult Set(int value, int max, Action set)
        {
            if (value < 0 || value > max)
            {
                return Results.BadRequest();
            }
            set();
            return Answer();
        }

        IResult Answer() => Results.Json(State);

        public async ValueTask DisposeAsync()
        {
            await app.StopAsync();
            await app.DisposeAsync();
        }

        static async Task<int> Main(string[] args)
        {
            int port = 0;
            if (!(args.Length == 0 || (args.Length == 2 && args[0] == "--port" && int.TryParse(args[1], out port) && port >= 0)))
            {
                Console.Error.WriteLine("usage: Controller [--port N]   (0 or none: a free port)");
                return 2;
            }

            await using var server = Start(port);
            Console.WriteLine("Controller stand-in listening on " + server.Url);
            await Task.Delay(System.Threading.Timeout.Infinite);
            return 0;
        }
    }
}
