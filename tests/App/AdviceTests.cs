/*
 * Checks the advice pages, logging a suggested addition and the Effects of Adding calculator
 * against amounts worked out for one known pool and water test. Most tests create the pool and its
 * test log through the backend API before launching, then sign in so the app loads both. The
 * assertions match the rounded amounts the pages print. Logged additions are read back through the
 * backend's timeline list to check their amount and unit.
 */
using System.Linq;
using System.Net.Http;
using PoolMath;
using Xunit;

namespace CydeBex.Tests.App
{
    // Advice pages, "Log addition..." and Effects of Adding (issue 8: H1-H9, I1) on a 15000 US
    // gallon plaster pool using 6% bleach. Expected amounts are worked out by hand.
    public class AdviceTests
    {
        // Signs in to the pool with its water test logged on the backend.
        static void StartWithTest(AppSession session, Units units = Units.US)
        {
            // The given unit system is used for both the pool's units and its volume unit, and
            // salt, borate and CSI tracking are on because the tests open those pages.
            var poolId = (string)session.Api(HttpMethod.Post, "pools", new { type = "pool", name = "Backyard", volume = 15000, units, poolVolumeUnit = units, trackSalt = true, trackBorates = true, trackCSI = true })["id"];
            // Every advice test starts from this one test log; changing any reading changes the
            // expected amounts below.
            session.Api(HttpMethod.Post, "testlogs", new { type = "testlog", poolId, freeChlorine = 2, ph = 7.9, totalAlkalinity = 100, calciumHardness = 300, cya = 40, salt = 3200, borates = 30, waterTemp = 80 });
            session.Start();
            // Signing in only after the pool and test exist lets the app pick both up.
            session.SignIn();
        }

        [Fact]
        public void FreeChlorineAfterARestartHasItsTargetAndUsJugs()
        {
            using (var session = new AppSession())
            {
                StartWithTest(session);
                // Relaunching here checks that the target and the jug sizes hold up across an app
                // restart.
                session.Start();

                // CYA 40 gives target 5: 3 ppm * 15000 / (75.71 * 6 + 0.746 * 36) = 93.5 oz
                var page = session.Do("tap FC");
                Assert.Contains("entry \"5\" (hint \"Target Free Chlorine\")", page);
                // A 121 oz jug in the picker shows that US jug sizes are in use.
                Assert.Contains("picker \"121 oz\"", page);
                // The 93.5 oz worked out above, rounded to the nearest ounce.
                Assert.Contains("Add 94 oz", page);

                // A typed target alone is saved with the pool.
                session.Do("type \"Target Free Chlorine\" 4");
                session.Do("back");
                // Another restart shows the typed 4 comes back from storage, not from the page
                // that was open.
                session.Start();
                Assert.Contains("entry \"4\" (hint \"Target Free Chlorine\")", session.Do("tap FC"));
                // The backend's copy of the first pool holds the typed target as a number in
                // freeChlorineTarget.
                Assert.Equal(4, (double)session.Pools()[0]["freeChlorineTarget"]);
            }
        }

        [Fact]
        public void PhSuggestsAcid()
        {
            using (var session = new AppSession())
            {
                StartWithTest(session);
                // 7.9 -> 7.6 at mid pH 7.75: TA factor 0.6604, so -0.3 * 15000 * 0.6604 = -2971.8;
                // borates 30 add -3859.9; (2971.8 + 3859.9) / 240.15 = 28.4 oz of 31.45% acid
                Assert.Contains("Add 28 oz", session.Do("tap pH"));
            }
        }

        [Fact]
        public void TaSuggestsBakingSoda()
        {
            using (var session = new AppSession())
            {
                StartWithTest(session);
                // The target typed next raises TA from the test's 100 to 120 ppm.
                session.Do("tap TA");
                // 20 ppm * 15000 / 4259.15 = 70.4 oz
                Assert.Contains("Add 70 oz", session.Do("type \"Target TA\" 120"));
            }
        }

        [Fact]
        public void ChSuggestsEachCalciumChlorideAndCantLowerWithHardFillWater()
        {
            using (var session = new AppSession())
            {
                StartWithTest(session);
                // 300 -> 450: 150 * 15000 / 6754.11 = 333.1 oz, dihydrate / 5098.82 = 441.3 oz
                Assert.Contains("Add 333 oz", session.Do("tap CH"));
                // The same 150 ppm rise worked with the dihydrate's smaller per-ounce effect needs
                // more ounces.
                Assert.Contains("Add 441 oz", session.Do("pick \"What will you use\" Calcium Chloride Dihydrate"));

                session.Do("type \"Target CH\" 250");
                // To go from 300 down to 250, water would have to be replaced, but fill water at
                // 500 is harder than the pool, so a message is shown instead of a percentage.
                var page = session.Do("type \"Replacement / Tap water Calcium Hardness\" 500");
                Assert.Contains("too high to make replacing any water effective", page);
                // No -1.0 % replacement figure may sit next to that message.
                Assert.DoesNotContain("-1.0 %", page);
            }
        }

        [Fact]
        public void CyaSuggestsStabilizer()
        {
            using (var session = new AppSession())
            {
                StartWithTest(session);
                // 40 -> 45: 5 ppm * 15000 / 7489.51 = 10.0 oz
                Assert.Contains("Add 10 oz", session.Do("tap CYA"));
            }
        }

        [Fact]
        public void SaltSuggestsPounds()
        {
            using (var session = new AppSession())
            {
                StartWithTest(session);
                // A target of 3400 against the test's 3200 is the 200 ppm rise used below.
                session.Do("tap SALT");
                // 200 ppm * 15000 / 7468.64 = 401.7 oz = 25.1 lbs
                Assert.Contains("Add 25 lbs", session.Do("type \"Target Salt\" 3400"));
            }
        }

        [Fact]
        public void BoratesSuggestsBorax()
        {
            using (var session = new AppSession())
            {
                StartWithTest(session);
                // A target of 50 against the test's 30 is the 20 ppm rise used below.
                session.Do("tap BOR");
                // 20 ppm * 15000 / 849.271 = 353.2 oz
                Assert.Contains("Add 353 oz", session.Do("type \"Target Borates\" 50"));
            }
        }

        [Fact]
        public void CsiFromTheTest()
        {
            using (var session = new AppSession())
            {
                StartWithTest(session);
                // 80 F = 26 C; carbonate alkalinity 100 - 14.29 (CYA) - 8.07 (borates) = 77.64;
                // 7.9 - 11.677 + log 300 + log 77.64 - 0.4459 (ionic strength 0.0598) - 1412.5 / 299.15 + 4.7375 = 0.16
                Assert.Contains("0.16", session.Do("tap CSI"));
            }

            // With no pH reading, CSI asks for it instead of working with a pH of 0.
            using (var session = new AppSession())
            {
                var poolId = (string)session.Api(HttpMethod.Post, "pools", new { type = "pool", name = "Backyard", volume = 15000, trackCSI = true })["id"];
                // This test log has TA, CH, CYA and temperature but no pH reading.
                session.Api(HttpMethod.Post, "testlogs", new { type = "testlog", poolId, totalAlkalinity = 100, calciumHardness = 300, cya = 40, waterTemp = 80 });
                session.Start();
                session.SignIn();

                var page = session.Do("tap CSI");
                Assert.Contains("To calculate CSI, pH, TA, CH, CYA, Temperature are required.", page);
                // A pH read as 0 would give a very low CSI, so the lowest band's text must not
                // appear.
                Assert.DoesNotContain("Less than -0.6", page);
            }
        }

        [Fact]
        public void LoggedSuggestedAdditionsAreInFluidOunces()
        {
            using (var session = new AppSession())
            {
                StartWithTest(session);
                session.Do("tap FC");
                session.Do("tap \"Log addition...\"");
                // Answering with the suggested amount logs the 94 oz the FC page showed.
                session.Do("answer \"Suggested Amount\"");

                // The timeline must hold exactly one chemlog; Single fails the test if there is
                // none or more than one.
                var log = session.Api(HttpMethod.Post, "timeline/list")["Results"].Single(l => (string)l["type"] == "chemlog");
                Assert.Equal(94, (double)log["amount"]);
                Assert.Equal((int)UnitOfMeasurement.FluidOunces, (int)log["unit"]);

                // The acid that offsets borax is a volume too: 168 fl oz.
                session.Do("back");
                session.Do("tap BOR");
                session.Do("type \"Target Borates\" 50");
                session.Do("tap 5");
                session.Do("answer \"Suggested Amount\"");

                // The acid log is found by its chemical number, since the timeline now holds the
                // bleach log too.
                var acid = session.Api(HttpMethod.Post, "timeline/list")["Results"].Single(l => (int?)l["chemical"] == (int)ChemicalAdditionType.MuriaticAcid);
                // The amount is rounded before comparing, since the stored value need not be a
                // whole number.
                Assert.Equal(168, System.Math.Round((double)acid["amount"]));
                Assert.Equal((int)UnitOfMeasurement.FluidOunces, (int)acid["unit"]);
            }

            // An Imperial pool's acid is in fluid ounces too.
            using (var session = new AppSession())
            {
                // The same pool and test, with Imperial units for both the pool and its volume.
                StartWithTest(session, Units.Imperial);
                session.Do("tap pH");
                session.Do("tap \"Log addition...\"");
                session.Do("answer \"Suggested Amount\"");

                var log = session.Api(HttpMethod.Post, "timeline/list")["Results"].Single(l => (string)l["type"] == "chemlog");
                Assert.Equal((int)UnitOfMeasurement.FluidOunces, (int)log["unit"]);
            }
        }

        [Fact]
        public void EffectsOfSodaAshPickedAfterBleachReadGrams()
        {
            using (var session = new AppSession())
            {
                StartWithTest(session);
                session.Do("drawer");
                session.Do("tap \"Effects of Adding\"");
                // Switching to soda ash after the page's first chemical must change the amount
                // unit to grams.
                Assert.Contains("picker \"Grams\"", session.Do("pick \"Chemical Additions\" Soda Ash / Washing Soda"));
                // 100 g = 3.527 oz; 3.527 / 15000 * 7072.46 = 1.66
                Assert.Contains("Raise TA by 1.7", session.Do("type \"Chemical Amount\" 100"));
            }
        }
    }
}
