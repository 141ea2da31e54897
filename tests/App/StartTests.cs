/*
 * Checks that the app starts on the right screen and that its pages open. This covers the login
 * when signed out, the note editor from a home screen shortcut URI, and each drawer item, overview
 * tile, toolbar action and log editor listed. Each scenario uses its own AppSession. Calling Start
 * again on a session relaunches the app over the sign-in and pool kept from the earlier start,
 * which the shortcut tests rely on.
 */
using Xunit;

namespace CydeBex.Tests.App
{
    // The start: SplashActivity -> MainActivity -> App on the stand-in host (issue 4).
    public class StartTests
    {
        [Fact]
        public void SplashStartsTheAppOnTheLoginPageWhenSignedOut()
        {
            using (var session = new AppSession())
            {
                // A fresh session has no stored token, so the start lands on the login page.
                var screen = session.Start();

                Assert.Contains("# Pool Math", screen);
                Assert.Contains("button \"Sign In\"", screen);
                Assert.Contains("password entry", screen);
            }
        }

        [Fact]
        public void HomeScreenShortcutOpensItsEditorAndFinishesWithIt()
        {
            using (var session = new AppSession())
            {
                session.StartWithPool();

                // Start with a URI relaunches the app through the shortcut, over the pool and
                // sign-in kept from the first start.
                var screen = session.Start("cydebex://shortcut/new-note-log");
                Assert.Contains("# Notes", screen);

                // Cancelling an editor opened from the shortcut ends the app instead of returning
                // to the overview.
                Assert.Contains("(the app is closed)", session.Do("tap Cancel"));
            }

            // With no pool yet, the editor says so and closes the app.
            using (var session = new AppSession())
            {
                // A second session gives a signed-in user with no pool at all.
                session.Start();
                session.SignIn();

                var screen = session.Start("cydebex://shortcut/new-note-log");
                Assert.Contains("# Notes", screen);
                Assert.Contains("== alert: No Pools Found ==", screen);
                Assert.Contains("(the app is closed)", session.Do("answer OK"));
            }
        }

        [Fact]
        public void PagesOfTheMenuTabsAndToolbarLoad()
        {
            using (var session = new AppSession())
            {
                Assert.Contains("# Backyard", session.StartWithPool());

                // The drawer has to be opened first; the two screens are joined so one assertion
                // covers both steps.
                Assert.Contains("(browser opened: ", session.Do("drawer") + session.Do("tap \"Pool School\""));

                var menu = new (string Item, string Shows)[]
                {
                    ("Effects of Adding", "# Effects of Adding"),
                    ("Bleach $ Calculator", "# Bleach Price"),
                    ("Summary", "# Summary"),
                    ("Export / Import", "# Export / Import"),
                    ("About", "# About"),
                    ("Upgrade to Premium", "# Upgrade to Premium"),
                };
                foreach (var (item, shows) in menu)
                {
                    // Back after each page leaves the drawer closed, so it is reopened, and
                    // checked open, before every tap.
                    Assert.Contains("== drawer", session.Do("drawer"));
                    Assert.Contains(shows, session.Do($"tap \"{item}\""));
                    session.Do("back");
                }

                var overviewTiles = new (string Tile, string Shows)[]
                {
                    ("FC", "# Free Chlorine"), ("pH", "# pH"), ("TA", "# Total Alkalinity"),
                    ("CH", "# Calcium Hardness"), ("CYA", "# Cyanuric Acid"),
                };
                foreach (var (tile, shows) in overviewTiles)
                {
                    Assert.Contains(shows, session.Do($"tap {tile}"));
                    session.Do("back");
                }

                Assert.Contains("Which pool information would you like to share?", session.Do("tap Share"));
                session.Do("answer Cancel");
                Assert.Contains("Pool Volume", session.Do("tap Settings"));
                session.Do("back");

                var editors = new (string Item, string Shows)[]
                {
                    ("Log Test Results", "# Test Results"), ("Add Chemicals", "Chemical"),
                    ("Perform Maintenance", "# Maintenance"), ("Add a Note", "# Notes"), ("Track an Expense", "Expense"),
                };
                foreach (var (item, shows) in editors)
                {
                    Assert.Contains("== popup ==", session.Do("tap \"New Log\""));
                    Assert.Contains(shows, session.Do($"tap \"{item}\""));
                    // Only an editor that warns about unsaved changes shows Discard Changes? on
                    // Cancel, so Yes is answered only when that prompt appears.
                    if (session.Do("tap Cancel").Contains("Discard Changes?"))
                    {
                        session.Do("answer Yes");
                    }
                }

                // This session has no subscription, so the Logs tab shows the subscription prompt.
                Assert.Contains("Subscribe for Unlimited Test Logs", session.Do("tap Logs"));
            }
        }
    }
}
