using System;
using System.Net.Http;
using Xunit;

namespace CydeBex.Tests.App
{
    // The drawer's Summary over hand-picked ranges (issue 9: J1).
    public class SummaryTests
    {
        [Fact]
        public void SummaryCountsTheRangesLastDayAndRecomputesWithoutTests()
        {
            using (var session = new AppSession())
            {
                var poolId = (string)session.Api(HttpMethod.Post, "pools", new { type = "pool", name = "Backyard", volume = 15000 })["id"];
                var lastDay = new DateTime(2020, 6, 30, 15, 0, 0, DateTimeKind.Utc);
                session.Api(HttpMethod.Post, "testlogs", new { type = "testlog", poolId, freeChlorine = 3.5, logTimestamp = lastDay });
                // 64 fl oz (unit 6) of 8% Bleach (chemical 0), as the app's chemical picker saves it.
                session.Api(HttpMethod.Post, "chemlogs", new { type = "chemlog", poolId, chemical = 0, amount = 64, unit = 6, percent = 8, logTimestamp = lastDay });
                session.Api(HttpMethod.Post, "maintenancelogs", new { type = "maintlog", poolId, vacuumed = true, logTimestamp = lastDay });
                session.Api(HttpMethod.Post, "costlogs", new { type = "costlog", poolId, costTypeId = "fc-bleach", cost = 12.5, logTimestamp = lastDay });
                session.Api(HttpMethod.Post, "costlogs", new { type = "costlog", poolId, costTypeId = "equipment", cost = 7, logTimestamp = new DateTime(2020, 5, 15, 10, 0, 0, DateTimeKind.Utc) });

                session.Start();
                session.SignIn();
                session.Do("drawer");
                session.Do("tap Summary");
                // The preset already shown sets no date, so the picks after it still count.
                session.Do("tap \"LAST YEAR\"");
                session.Do("pick 1 2020-06-01");
                var june = session.Do("pick 2 2020-06-30");

                Assert.Contains("Free Chlorine\n1 Test Logs\n3.5", june);
                Assert.Contains("Bleach • 8%", june);
                Assert.Contains("Bleach / Liquid Chlorine\n¤12.50", june);
                Assert.Contains("Vacuumed\n1x", june);

                // May holds only an expense: no test log, and none of June's figures stay.
                session.Do("pick 1 2020-05-01");
                var may = session.Do("pick 2 2020-05-31");

                Assert.Contains("Equipment\n¤7.00", may);
                Assert.DoesNotContain("Free Chlorine", may);
                Assert.DoesNotContain("Bleach", may);
                Assert.DoesNotContain("Vacuumed", may);
            }
        }
    }
}
