using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using Controller;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CydeBex.Tests.App
{
    // The user "pump" (has automation) signed in by link, and the Automation page against the
    // controller stand-in (issue 11: A4, M1, M2).
    public class AutomationTests
    {
        const string PumpId = "u-pump-0002";

        /// <summary>
        /// A sign-in link for "pump", whose first pool the backend already holds.
        /// </summary>
        static string PumpLink(AppSession session)
        {
            using (var http = new HttpClient())
            {
                var auth = new StringContent(JsonConvert.SerializeObject(new { provider = "tfp", user = "pump", pwd = "pump-pass" }), Encoding.UTF8, "application/json");
                var token = (string)JObject.Parse(http.PostAsync(session.Backend.Url + "/auth", auth).Result.Content.ReadAsStringAsync().Result)["authorizations"][0]["token"];
                var pool = new HttpRequestMessage(HttpMethod.Post, session.Backend.Url + "/pools")
                {
                    Content = new StringContent(JsonConvert.SerializeObject(new { type = "pool", name = "Lake", volume = 20000 }), Encoding.UTF8, "application/json")
                };
                pool.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(PumpId + ":" + token)));
                http.SendAsync(pool).Result.EnsureSuccessStatusCode();
                return $"poolmathapp://login?userId={PumpId}&authToken={token}";
            }
        }

        /// <summary>
        /// Waits up to 10 s for what the app sent to arrive.
        /// </summary>
        internal static bool Until(Func<bool> done)
        {
            for (int i = 0; i < 50 && !done(); i++)
            {
                Thread.Sleep(200);
            }
            return done();
        }

        [Fact]
        public void LinkSignInOfPumpShowsAutomationInTheDrawer()
        {
            using (var session = new AppSession())
            {
                session.Start(PumpLink(session));
                Assert.Contains("# Lake", session.Do("answer \"Sign In\""));

                Assert.Contains("] Automation", session.Do("drawer"));
            }
        }

        [Fact]
        public void AutomationPageShowsAndSetsTheControllersState()
        {
            var controller = ControllerServer.Start();
            try
            {
                using (var session = new AppSession())
                {
                    var state = controller.State;
                    session.Start(PumpLink(session));
                    session.Do("answer \"Sign In\"");
                    session.Do("drawer");
                    session.Do("tap Automation");

                    var screen = session.Do("type \"http://controller.example\" " + controller.Url);
                    Assert.True(Until(() => (screen = session.Do("screen")).Contains("slider 40")), screen);
                    Assert.Contains("40 %", screen);

                    session.Do("tap Spa");
                    Assert.True(Until(() => state.HeaterState == 2));
                    Assert.Contains("[8] button \"3\"", session.Do("screen"));
                    session.Do("tap 8");
                    Assert.True(Until(() => state.PumpProgram == 3));
                    Assert.Contains("65 %", session.Do("pick 9 65"));
                    Assert.True(Until(() => state.SwgPercent == 65));
                }
            }
            finally
            {
                controller.DisposeAsync().AsTask().Wait();
            }
        }
    }
}
