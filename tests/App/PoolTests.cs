/*
 * Drives the app through scripted sessions against the session's backend. It checks pool creation,
 * the subscription gate on a second pool, volume unit conversion, failures at start, sharing and
 * timeline sync. Each test opens its own AppSession in a using block, so the session is disposed
 * when the test ends. Screens come back as text from Start and Do, and the tests assert on
 * headings, alerts and entry values in that text. Meanwhile, Pools and Api read and write the
 * backend directly, either to seed data before the app starts or to check what the app saved.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using AndroidHost;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CydeBex.Tests.App
{
    // Pools and sync against the backend stand-in (issue 5: D1-D3, C1-C2).
    public class PoolTests
    {
        [Fact]
        public void FirstPoolIsSavedToTheBackend()
        {
            using (var session = new AppSession())
            {
                // StartWithPool returns the screen shown after the pool is created. A heading line
                // starts with "# ", so "# Backyard" means the new pool's overview is showing.
                Assert.Contains("# Backyard", session.StartWithPool("Backyard", "15000"));

                // Assert.Single both checks that exactly one pool reached the backend and returns
                // it. The volume comes back as the number 15000, not the typed text.
                var pool = Assert.Single(session.Pools());
                Assert.Equal("Backyard", (string)pool["name"]);
                Assert.Equal(15000, (long)pool["volume"]);
            }
        }

        [Fact]
        public void SecondPoolNeedsASubscriptionThenPoolsSwitch()
        {
            using (var session = new AppSession())
            {
                // StartWithPool with no arguments creates one pool named Backyard, which the
                // sorted names and the switch back below rely on.
                session.StartWithPool();
                session.Do("drawer");
                // Without a subscription, Add Pool in the drawer leads to the upgrade page instead
                // of the pool editor.
                Assert.Contains("# Upgrade to Premium", session.Do("tap \"Add Pool\""));
                session.Do("back");

                // Only the test grants a subscription; the app reads it on resume.
                session.Backend.SetSubscriptionExpiry(AppSession.UserId, DateTime.UtcNow.AddDays(365));
                // Pause then resume is what makes the app read the new expiry; without the pair
                // the drawer would still gate Add Pool.
                session.Do("pause");
                session.Do("resume");

                Assert.DoesNotContain("Upgrade to Premium", session.Do("drawer"));
                Assert.Contains("Pool Name", session.Do("tap \"Add Pool\""));
                session.Do("type \"Pool Name\" Lake");
                session.Do("type \"Pool Volume\" 20000");
                Assert.Contains("# Lake", session.Do("tap Save"));
                // The order the backend returns pools in is not relied on, so the names are sorted
                // before comparing.
                Assert.Equal(new[] { "Backyard", "Lake" }, session.Pools().Select(p => (string)p["name"]).OrderBy(n => n));

                session.Do("drawer");
                // Switch Pool opens a choice sheet of the pools; answering with a name selects
                // that pool and shows its overview.
                var sheet = session.Do("tap \"Switch Pool\"");
                Assert.Contains("== choose: Switch Pool ==", sheet);
                Assert.Contains("# Backyard", session.Do("answer Backyard"));
            }
        }

        [Fact]
        public void EditingThePoolConvertsTheVolumeToTheNewUnit()
        {
            using (var session = new AppSession())
            {
                session.StartWithPool("Backyard", "15000");

                // Picking another unit in Settings rewrites the volume entry on screen, which the
                // next assertion reads from the returned text.
                session.Do("tap Settings");
                // 15000 US gallons * 3.78541 = 56781 liters
                Assert.Contains("entry \"56781\"", session.Do("pick \"Pool Volume\" Liters"));
                Assert.Contains("# Backyard", session.Do("tap Save"));

                var pool = Assert.Single(session.Pools());
                // Saving keeps the converted number, and the unit is stored as 1 for Liters.
                Assert.Equal(56781, (long)pool["volume"]);
                Assert.Equal(1, (int)pool["poolVolumeUnit"]);

                // A unit picked while the volume is 0 is the one the next volume converts from.
                session.Do("tap Settings");
                // Zero converts to zero, so this pick only changes the unit, and the 1000 typed
                // next is taken as gallons.
                session.Do("type \"Pool Volume\" 0");
                session.Do("pick \"Pool Volume\" Gallons");
                session.Do("type \"Pool Volume\" 1000");
                // 1000 US gallons * 3.78541 = 3785 liters
                Assert.Contains("entry \"3785\"", session.Do("pick \"Pool Volume\" Liters"));
            }
        }

        [Fact]
        public void FirstSyncRefusedOrUnreachableShowsTheLoginOrTheNetworkError()
        {
            using (var session = new AppSession())
            {
                // After SignIn the screen asks to configure a pool because the user has none yet.
                session.Start();
                Assert.Contains("Configure a Pool!", session.SignIn());
                // The sign-in token stays in the device's secure storage file after Quit, where
                // the lines below edit it before the next Start.
                session.Quit();

                // The stored token is one the backend refuses: the start signs out to the login.
                var settings = new DeviceStore(Path.Combine(session.DeviceFolder, "secure_storage", "secure_storage.txt"));
                // The stored value is a JSON object; only its AuthToken is replaced and the rest
                // is written back as read.
                var stored = JObject.Parse(settings.Get("com.cydebex.poolmath.2"));
                stored["AuthToken"] = "refused";
                settings.Set("com.cydebex.poolmath.2", stored.ToString());
                var screen = session.Start();
                Assert.Contains("button \"Sign In\"", screen);
                Assert.DoesNotContain("Configure a Pool!", screen);

                // With the server gone, the start shows the network error and tries again.
                session.SignIn();
                // This sign-in stores an accepted token again, so the failure that follows comes
                // from the stopped server, not from the token.
                session.Quit();
                session.Backend.StopAsync().Wait();
                Assert.Contains("== alert: Did your phone go swimming? ==", session.Start());
                // Answering OK retries the sync, and with the server still down the same alert
                // comes back.
                Assert.Contains("== alert: Did your phone go swimming? ==", session.Do("answer OK"));
            }
        }

        [Fact]
        public void OverviewSharesWithoutLogsAndFailsWithoutTheServer()
        {
            using (var session = new AppSession())
            {
                session.StartWithPool();

                // No log is recent: the overview alone is shared.
                session.Do("tap Share");
                Assert.Contains("(share sheet: ", session.Do("answer \"Overview + Recent Logs\""));

                // With the server gone, no link to an unsaved share code is shared.
                session.Backend.StopAsync().Wait();
                session.Do("tap Share");
                // Checking both the alert and the absent share sheet shows that the failure stops
                // the share instead of being followed by it.
                var screen = session.Do("answer \"Share Link to My Pool\"");
                Assert.Contains("== alert: Did your phone go swimming? ==", screen);
                Assert.DoesNotContain("(share sheet: ", screen);
            }
        }

        [Fact]
        public void TimelineSyncReadsEveryPage()
        {
            // Two documents a page: five logs take three pages.
            using (var session = new AppSession(pageSize: 2))
            {
                // Data is posted through the API before the app starts, so the first sign-in has
                // to pull all of it by sync; the pool response carries its id at the top level.
                var poolId = (string)session.Api(HttpMethod.Post, "pools", new { type = "pool", name = "Backyard", volume = 15000 })["id"];
                for (int day = 1; day <= 5; day++)
                {
                    // Day d logs free chlorine d + 0.5, giving 1.5 to 5.5; with two a page, the
                    // third page holds only the fifth log.
                    session.Api(HttpMethod.Post, "testlogs", new { type = "testlog", poolId, freeChlorine = day + 0.5, salt = 3200, logTimestamp = new DateTime(2026, 6, day, 10, 0, 0, DateTimeKind.Utc) });
                }

                session.Start();
                session.SignIn();
                var logs = session.Do("tap Logs");

                // Every one of the five values must appear, so a sync that stopped after the first
                // or second page fails here.
                foreach (var fc in new[] { "1.5", "2.5", "3.5", "4.5", "5.5" })
                {
                    Assert.Contains("FC · " + fc, logs);
                }
                // The pool does not track salt, so the cards show none.
                Assert.DoesNotContain("SALT", logs);
            }
        }

        [Fact]
        public void LogDeletedOnTheServerLeavesTheLocalTimeline()
        {
            using (var session = new AppSession())
            {
                var poolId = (string)session.Api(HttpMethod.Post, "pools", new { type = "pool", name = "Backyard", volume = 15000 })["id"];
                var kept = session.Api(HttpMethod.Post, "testlogs", new { type = "testlog", poolId, freeChlorine = 3.5 });
                // A posted log's id sits under "log" in the response, unlike the pool's, which is
                // why the delete below reads deleted["log"]["id"].
                var deleted = session.Api(HttpMethod.Post, "testlogs", new { type = "testlog", poolId, freeChlorine = 6.5 });

                session.Start();
                session.SignIn();
                Assert.Contains("FC · 6.5", session.Do("tap Logs"));

                // The resume sync removes it from the local database; the list reloads from there
                // on the next pull to refresh.
                session.Api(HttpMethod.Delete, "testlogs/" + (string)deleted["log"]["id"]);
                session.Do("pause");
                session.Do("resume");
                // Resume alone does not redraw the list already shown; refresh reloads it from the
                // local database.
                var logs = session.Do("refresh");

                Assert.DoesNotContain("FC · 6.5", logs);
                Assert.Contains("FC · 3.5", logs);
            }
        }
    }
}
