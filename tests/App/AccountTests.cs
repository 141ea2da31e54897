/*
 * Drives the app through AppSession's text actions to check password and link sign-in, sign-out,
 * the About page's theme picker and restoring a store purchase, asserting on the printed screens
 * and on what the backend or the device folder holds afterwards. Each test makes its own session,
 * so its device folder and backend data start empty and are deleted on dispose. Start relaunches
 * the launcher on the same device folder, which is how a test sees what lasts across a restart.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using LiteDB;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CydeBex.Tests.App
{
    // Sign in, the sign-in link and sign out against the backend stand-in (issue 5: B1, A4, B4).
    public class AccountTests
    {
        [Fact]
        public void WrongPasswordFailsThenSignInAsksForTheFirstPool()
        {
            using (var session = new AppSession())
            {
                session.Start();

                // SignIn types the demo user name, then the given password; the screen returned is
                // the one printed after the password entry.
                var screen = session.SignIn("wrong-pass");
                Assert.Contains("== alert: Sign-in Failed ==", screen);
                // The failed-sign-in alert has to be dismissed before the form takes more input.
                session.Do("answer OK");

                // The backend has no pool for this user yet, so a correct sign-in ends on the
                // alert asking for a first pool.
                screen = session.SignIn();
                Assert.Contains("== alert: Configure a Pool! ==", screen);
            }
        }

        [Fact]
        public void SignInLinkSignsInAfterTheConfirmDialog()
        {
            using (var session = new AppSession())
            {
                // The pool is created through the backend API before the app starts, so the link
                // sign-in can land on its page.
                session.Api(HttpMethod.Post, "pools", new { type = "pool", name = "Lake", volume = 20000 });
                // SignInLink first makes an API call so the session holds a token, then puts the
                // user id and that token into the link.
                var link = session.SignInLink();

                // Start passes the link as one more launcher argument, the way an incoming link
                // would arrive.
                var screen = session.Start(link);
                Assert.Contains("A link is asking to sign you in to Pool Math. Continue?", screen);

                Assert.Contains("# Lake", session.Do("answer \"Sign In\""));
            }
        }

        [Fact]
        public void SignOutClearsCredentialsAndTheLocalDatabase()
        {
            using (var session = new AppSession())
            {
                session.StartWithPool();

                session.Do("drawer");
                Assert.Contains("Are you sure you want to Sign Out?", session.Do("tap \"Sign Out...\""));
                Assert.Contains("button \"Sign In\"", session.Do("answer Yes"));
                // The launcher is stopped first, so the test reads the database file only after
                // the app has exited.
                session.Quit();

                using (var db = new LiteDatabase(Path.Combine(session.DeviceFolder, "cache", "poolmath.litedb")))
                {
                    // An empty list of collection names means the local cache database holds
                    // nothing after sign-out.
                    Assert.Empty(db.GetCollectionNames());
                }
                // A fresh launch on the same device folder shows the sign-in button again, so no
                // credentials survived.
                Assert.Contains("button \"Sign In\"", session.Start());
            }
        }

        // Issue 11 (B5, L1).
        [Fact]
        public void AboutFromTheLoginPageShowsOnTopAndCancelGoesBack()
        {
            using (var session = new AppSession())
            {
                session.Start();

                var screen = session.Do("tap about.png");
                Assert.Contains("# About CydeBex.com", screen);
                Assert.Contains("toolbar \"Cancel\"", screen);
                Assert.Contains("button \"Sign In\"", session.Do("tap Cancel"));
            }
        }

        [Fact]
        public void AlwaysLightPickedAfterAlwaysDarkStaysAndIsSavedAsOne()
        {
            using (var session = new AppSession())
            {
                session.Start();
                session.Do("tap about.png");
                session.Do("pick Theme \"Always Dark\"");

                // Picking Always Light right after Always Dark must leave the picker on Always
                // Light.
                Assert.Contains("picker \"Always Light\"", session.Do("pick Theme \"Always Light\""));
                var settings = Path.Combine(session.DeviceFolder, "secure_storage", "secure_storage.txt");
                // The setting is written in the background, so the settings file is polled for up
                // to about 10 s until AppTheme is saved as 1.
                Assert.True(AppSession.Until(() => File.ReadAllText(settings).Contains("\"AppTheme\":1,")));
                session.Do("tap Cancel");
                // Reopening About after Cancel shows the picker still on Always Light.
                Assert.Contains("picker \"Always Light\"", session.Do("tap about.png"));
            }
        }

        [Fact]
        public void RestoreWithAStorePurchaseSendsTypeTwelveAndTheDayCount()
        {
            using (var session = new AppSession())
            {
                session.StartWithPool();
                // The test's own purchase in the store stand-in, and its receipt as Google would verify it.
                File.WriteAllText(Path.Combine(session.DeviceFolder, "store-purchases.json"),
                    "[{\"Id\":\"gpa-1\",\"ProductId\":\"pro1year\",\"State\":\"Purchased\",\"PurchaseToken\":\"token-1\",\"TransactionDateUtc\":\"" + DateTime.UtcNow.ToString("o") + "\"}]");
                // The backend gets a receipt for the same purchase token, expiring 30 days from
                // now, which the asserts below expect as the day count.
                session.Backend.AddReceipt("token-1", DateTime.UtcNow.AddDays(30));

                session.Do("drawer");
                session.Do("tap \"Upgrade to Premium\"");
                session.Do("tap \"Restore Subscription\"");

                JToken body = null;
                // Polls this user's recorded subscription calls until one to the subscription
                // route has a body; the assignment inside the lambda keeps that body for the
                // asserts.
                Assert.True(AppSession.Until(() => (body = session.Backend.SubscriptionCalls(AppSession.UserId).LastOrDefault(c => (string)c["route"] == "subscription")?["body"]) != null));
                Assert.Equal(12, (int)body["type"]);
                Assert.Equal(30, (int)body["days"]);
            }
        }
    }
}
