using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Backend;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CydeBex.Tests.App
{
    /// <summary>
    /// The app as its users run it: the backend stand-in on a loopback port and the launcher
    /// program starting 003's SplashActivity on the stand-in device, driven through its input.
    /// The backend's own HTTP API stands for what another device of the same user would do.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        public const string UserId = "u-demo-0001";

        readonly string folder = Path.Combine(Path.GetTempPath(), "cydebex-test-" + Guid.NewGuid().ToString("N"));
        readonly HttpClient http = new HttpClient();
        readonly string user, password, userId;
        string token;
        Process launcher;

        /// <summary>
        /// Api() calls the backend as this user (by default the demo user).
        /// </summary>
        public AppSession(int pageSize = 100, string user = "demo", string password = "demo-pass", string userId = UserId)
        {
            this.user = user;
            this.password = password;
            this.userId = userId;
            Backend = BackendServer.Start(Path.Combine(AppContext.BaseDirectory, "users.example.json"), Path.Combine(folder, "data"), 0, pageSize);
        }

        public BackendServer Backend { get; }

        public string DeviceFolder => Path.Combine(folder, "device");

        /// <summary>
        /// Starts the launcher as its users do (a process reading actions from its input),
        /// optionally with an intent URI; returns the first screen.
        /// </summary>
        public string Start(string intentUri = null)
        {
            Quit();
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "Launcher.dll"), "--server", Backend.Url, "--device", DeviceFolder, intentUri })
            {
                if (arg != null)
                {
                    start.ArgumentList.Add(arg);
                }
            }
            launcher = Process.Start(start);
            launcher.ErrorDataReceived += (sender, e) => { };
            launcher.BeginErrorReadLine();
            return ReadScreen();
        }

        /// <summary>
        /// Types one action into the launcher and returns the screen it prints.
        /// </summary>
        public string Do(string action)
        {
            launcher.StandardInput.WriteLine(action);
            launcher.StandardInput.Flush();
            return ReadScreen();
        }

        string ReadScreen()
        {
            var lines = new List<string>();
            string line;
            while ((line = launcher.StandardOutput.ReadLine()) != null && line.Length > 0)
            {
                lines.Add(line);
            }
            return string.Join("\n", lines);
        }

        public void Quit()
        {
            if (launcher != null)
            {
                launcher.StandardInput.Close();
                launcher.WaitForExit(30000);
                launcher.Dispose();
                launcher = null;
            }
        }

        public string SignIn(string password = "demo-pass")
        {
            Do("type \"Enter your email or username\" demo");
            return Do("type \"Enter your password\" " + password);
        }

        /// <summary>
        /// Signs in on a fresh device and sets up the first pool through the app.
        /// </summary>
        public string StartWithPool(string name = "Backyard", string volume = "15000")
        {
            Start();
            SignIn();
            Do("answer \"Let's do it!\"");
            Do("type \"Pool Name\" " + name);
            Do("type \"Pool Volume\" " + volume);
            return Do("tap Save");
        }

        /// <summary>
        /// A call to the backend as the session's user, from outside the app.
        /// </summary>
        public JToken Api(HttpMethod method, string path, object body = null)
        {
            return Task.Run(async () =>
            {
                if (token == null)
                {
                    var auth = new { provider = "tfp", user, pwd = password };
                    var signIn = await http.PostAsync(Backend.Url + "/auth", new StringContent(JsonConvert.SerializeObject(auth), Encoding.UTF8, "application/json"));
                    token = (string)JObject.Parse(await signIn.Content.ReadAsStringAsync())["authorizations"][0]["token"];
                }

                var request = new HttpRequestMessage(method, Backend.Url + "/" + path);
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(userId + ":" + token)));
                if (body is Dictionary<string, string> form)
                {
                    request.Content = new FormUrlEncodedContent(form);
                }
                else if (body != null)
                {
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                }
                var response = await http.SendAsync(request);
                response.EnsureSuccessStatusCode();
                var text = await response.Content.ReadAsStringAsync();
                return text.Length == 0 ? null : JToken.Parse(text);
            }).GetAwaiter().GetResult();
        }

        public JArray Pools() => (JArray)Api(HttpMethod.Post, "pools/list")["Results"];

        string IssuedToken()
        {
            Api(HttpMethod.Post, "pools/list");
            return token;
        }

        /// <summary>
        /// The sign-in link, as the website sends it, with a token issued to the session's user.
        /// </summary>
        public string SignInLink() => $"poolmathapp://login?userId={userId}&authToken={IssuedToken()}";

        /// <summary>
        /// Waits up to 10 s for what the app does in the background.
        /// </summary>
        public static bool Until(Func<bool> done)
        {
            for (int i = 0; i < 50 && !done(); i++)
            {
                Thread.Sleep(200);
            }
            return done();
        }

        public void Dispose()
        {
            Quit();
            Task.Run(() => Backend.DisposeAsync().AsTask()).Wait();
            http.Dispose();
            try
            {
                Directory.Delete(folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
