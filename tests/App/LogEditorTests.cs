/*
 * Checks the log editors: the premium alert a shortcut link meets once a free log exists, that
 * editors with no changes close without asking, which percent chemical logs save, and that the CSI
 * preview follows the picked temperature unit. Tests create logs in the app and change the
 * subscription on the backend, then pause and resume before expecting the app to act on it. Saved
 * logs are read back through the backend's timeline list.
 */
using System;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CydeBex.Tests.App
{
    // Log editors and the shortcuts' free-log gate (issue 10: A3, F2, F3, F6, F7).
    public class LogEditorTests
    {
        [Fact]
        public void ShortcutMeetsTheFreeLogGateUntilPaid()
        {
            using (var session = new AppSession())
            {
                session.StartWithPool();
                session.Do("tap \"New Log\"");
                session.Do("tap \"Log Test Results\"");
                session.Do("type \"Free Chlorine\" 3");
                // After this saved log, the shortcut below is expected to meet the premium alert.
                session.Do("tap Save");

                // Start relaunches with the shortcut link as its argument.
                var screen = session.Start("cydebex://shortcut/new-test-log");
                Assert.Contains("== alert: Premium Subscription Required ==", screen);
                // Cancelling the alert must not leave the test editor open.
                Assert.DoesNotContain("Test Results", session.Do("answer Cancel"));

                // A paid user goes straight to the editor.
                session.Backend.SetSubscriptionExpiry(AppSession.UserId, DateTime.UtcNow.AddDays(365));
                // Pause and resume come after the expiry change and before the next launch, which
                // expects the editor.
                session.Do("pause");
                session.Do("resume");
                Assert.Contains("# Test Results", session.Start("cydebex://shortcut/new-test-log"));
            }
        }

        [Fact]
        public void UntouchedEditorsCloseWithoutAsking()
        {
            using (var session = new AppSession())
            {
                session.StartWithPool();
                var segment = new { startTime = "08:00:00", endTime = "12:00:00", speed = 2000 };
                // A pump schedule from 08:00 to 12:00 is added through the API, giving the Logs
                // list an 8:00 am entry to open.
                session.Api(HttpMethod.Post, "pumpschedules", new { type = "pumpschedule", poolId = (string)session.Pools()[0]["id"], dailySchedule = new { segments = new[] { segment } } });
                session.Do("pause");
                session.Do("resume");

                session.Do("tap \"New Log\"");
                session.Do("tap \"Track an Expense\"");
                Assert.Contains("# Backyard", session.Do("tap Cancel"));

                session.Do("tap Logs");
                // Opening that schedule and cancelling without a change also goes straight back.
                session.Do("tap \"8:00 am\"");
                Assert.Contains("# Backyard", session.Do("tap Cancel"));

                // Once a cost is typed, Cancel asks.
                session.Do("tap \"New Log\"");
                session.Do("tap \"Track an Expense\"");
                session.Do("type \"How much did it cost?\" 12");
                Assert.Contains("== alert: Discard Changes? ==", session.Do("tap Cancel"));
            }
        }

        [Fact]
        public void ChemicalLogsSaveTheUnitAndPercentOfTheirChemical()
        {
            using (var session = new AppSession())
            {
                session.StartWithPool();
                session.Do("tap \"New Log\"");
                session.Do("tap \"Add Chemicals\"");
                session.Do("tap \"Choose a Chemical Type...\"");
                // Picking bleach sets the amount unit to fluid ounces.
                Assert.Contains("picker \"Fluid Ounces\"", session.Do("tap Bleach"));
                session.Do("type \"How much of it?\" 64");
                session.Do("tap Save");

                session.Backend.SetSubscriptionExpiry(AppSession.UserId, DateTime.UtcNow.AddDays(365));
                session.Do("pause");
                session.Do("resume");
                // The bleach's 6 % is neither a new log's percent nor a change on open.
                session.Do("tap \"New Log\"");
                session.Do("tap \"Add Chemicals\"");
                // Cancel returns at once, so opening the editor filled in no percent that counts
                // as a change.
                Assert.Contains("# Backyard", session.Do("tap Cancel"));
                session.Do("tap \"New Log\"");
                session.Do("tap \"Add Chemicals\"");
                session.Do("tap \"Choose a Chemical Type...\"");
                // Bleach picked first in this editor fills its 6 %; Dry Acid, picked after it, has none.
                session.Do("tap Bleach");
                session.Do("tap Bleach");
                session.Do("tap \"Dry Acid\"");
                session.Do("type \"How much of it?\" 16");
                session.Do("tap Save");

                // Ordering by amount puts the dry acid log (16) first and the bleach log (64)
                // second.
                var logs = ((JArray)session.Api(HttpMethod.Post, "timeline/list")["Results"]).OrderBy(l => (double)l["amount"]).ToList();
                Assert.Equal(2, logs.Count);
                // Dry acid, picked after bleach, is saved with no percent.
                Assert.Null((double?)logs[0]["percent"]);
                Assert.Equal(6, (double)logs[1]["percent"]);
            }
        }

        [Fact]
        public void CsiPreviewReadsThePickedTemperatureUnit()
        {
            using (var session = new AppSession())
            {
                session.Api(HttpMethod.Post, "pools", new { type = "pool", name = "Backyard", volume = 15000, trackCSI = true });
                session.Start();
                session.SignIn();
                session.Do("tap \"New Log\"");
                session.Do("tap \"Log Test Results\"");
                // A comma is read as the decimal point too.
                session.Do("type pH 7,5");
                session.Do("type \"Total Alkalinity\" 80");
                session.Do("type \"Calcium Hardness\" 350");
                session.Do("type CYA 40");
                // 28 is typed while the temperature unit picker still reads ºF.
                session.Do("type \"Water Temperature\" 28");

                // 28 read as ºF (-2 ºC) gives -0.580; picking ºC refreshes the preview.
                Assert.Contains("Calculated CSI:\n-0.060", session.Do("pick 11 ºC"));
            }
        }
    }
}
