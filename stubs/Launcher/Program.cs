// Launcher's command line: Launcher [--server http://127.0.0.1:PORT] [--device DIR] [INTENT-URI].
// Starts the app on the stand-in device, prints its screen, then reads actions from standard
// input, one a line, until `quit` or the end of input. Exit code 1 when the app crashed.
using System;
using AndroidHost;

namespace StandInLauncher
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = new LauncherOptions();
            for (int i = 0; i < args.Length; i++)
            {
                if ((args[i] == "--server" || args[i] == "--device") && i + 1 < args.Length)
                {
                    if (args[i] == "--server")
                    {
                        options.Server = args[++i];
                    }
                    else
                    {
                        options.DeviceFolder = args[++i];
                    }
                }
                else if (!args[i].StartsWith("-") && options.IntentUri == null)
                {
                    options.IntentUri = args[i];
                }
                else
                {
                    Console.Error.WriteLine("usage: Launcher [--server http://127.0.0.1:PORT] [--device DIR] [INTENT-URI]");
                    Console.Error.WriteLine($"  the device folder defaults to {Launcher.DefaultDeviceFolder}");
                    Console.Error.WriteLine(Launcher.Help);
                    return 2;
                }
            }

            // The screens go to standard output; what the app itself writes goes to standard error.
            var screen = Console.Out;
            Console.SetOut(Console.Error);
            var launcher = new Launcher();
            try
            {
                screen.WriteLine(launcher.Start(options));
                screen.WriteLine();
                screen.Flush();
                launcher.Run(Console.In, screen, Console.IsInputRedirected);
                return 0;
            }
            catch (ArgumentException ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 2;
            }
            catch (AppCrashException ex)
            {
                screen.WriteLine("The app crashed: " + ex.InnerException);
                return 1;
            }
            catch (Exception ex)
            {
                screen.WriteLine("The launcher failed while showing the screen: " + ex);
                return 1;
            }
        }
    }
}
