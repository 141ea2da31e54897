/*
 * Checks that the user pump, signed in through a link, sees Automation in the drawer, and that the
 * Automation page reads and sets the controller's state. PumpSession makes a session whose API
 * calls act for pump, with one pool already on the backend. The page test also starts a controller
 * server and, after each action, polls its State object, because the app sends changes in the
 * background.
 */
using System.Net.Http;
using Controller;
using Xunit;

namespace CydeBex.Tests.App
{
    // The user "pump" (has automation) signed in by link, and the Automation page against the
    // controller stand-in (issue 11: A4, M1, M2).
    public class AutomationTests
    {
        const string PumpId = "u-pump-0002";

        /// <summary>
        /// A session whose backend calls are pump's, with pump's first pool on the backend.
        /// </summary>
        static AppSession PumpSession()
        {
            // These credentials and this user id make Api and SignInLink act for pump instead of
            // the demo user.
            var session = new AppSession(user: "pump", password: "pump-pass", userId: PumpId);
            session.Api(HttpMethod.Post, "pools", new { type = "pool", name = "Lake", volume = 20000 });
            return session;
        }

        [Fact]
        public void LinkSignInOfPumpShowsAutomationInTheDrawer()
        {
            using (var session = PumpSession())
            {
                session.Start(session.SignInLink());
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
                using (var session = PumpSession())
                {
                    var state = controller.State;
                    session.Start(session.SignInLink());
                    session.Do("answer \"Sign In\"");
                    session.Do("drawer");
                    session.Do("tap Automation");

                    // Typing the controller's URL into the address field makes the page connect;
                    // the screen printed right away may not show its values yet.
                    var screen = session.Do("type \"http://controller.example\" " + controller.Url);
                    // The screen action reprints the page, so it is polled until the slider reads
                    // 40; the last screen read becomes the failure message.
                    Assert.True(AppSession.Until(() => (screen = session.Do("screen")).Contains("slider 40")), screen);
                    Assert.Contains("40 %", screen);

                    session.Do("tap Spa");
                    Assert.True(AppSession.Until(() => state.HeaterState == 2));
                    // The page lists program 3 as button 8, which the next tap uses.
                    Assert.Contains("[8] button \"3\"", session.Do("screen"));
                    session.Do("tap 8");
                    Assert.True(AppSession.Until(() => state.PumpProgram == 3));
                    Assert.Contains("65 %", session.Do("pick 9 65"));
                    Assert.True(AppSession.Until(() => state.SwgPercent == 65));
                }
            }
            finally
            {
                // Disposed in finally, so the controller stops even when an assertion inside
                // fails; it outlives the session's using block.
                controller.DisposeAsync().AsTask().Wait();
            }
        }
    }
}
