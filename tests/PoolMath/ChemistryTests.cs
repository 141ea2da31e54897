/*
 * Checks the calculation helpers with fixed inputs: suggested ranges for a pool's build and
 * chemistry type, the level changes from adding a chemical, and the text that turns raw quantities
 * into mixed units, jugs and bags. Each assertion compares against one hand-computed number, so a
 * changed factor or rounding rule shows up as a single failed value.
 */
using System.Linq;
using PoolMath;
using Xunit;

namespace CydeBex.Tests.PoolMath
{
    // Expected values are worked out by hand from ChemicalTypes, EffectsOf and FriendlyUnits.
    public class ChemistryTests
    {
        [Fact]
        public void SuggestedValues_ForBuildAndChemistry()
        {
            var swg = ChemicalTypes.GetSuggestedValues(PoolBuildType.Plaster, PoolChemistryType.SWG, 70);
            // The expected values round differently by field: 27.5 becomes 28 and 5.25 becomes 5,
            // but the minimum's 3.85 becomes 3.
            Assert.Equal(28, swg.FreeChlorineShock);    // 70 * 0.393 = 27.5
            Assert.Equal(5, swg.FreeChlorineTarget);    // 70 * 0.075 = 5.25
            Assert.Equal(10, swg.FreeChlorineMax);      // 7 + 3.5
            Assert.Equal(3, swg.FreeChlorineMin);       // 70 * 0.045 + 0.7 = 3.85
            Assert.Equal(new double[] { 250, 350, 550, 650, 450 },
                new[] { swg.CalciumHardnessMin, swg.CalciumHardnessIdealMin, swg.CalciumHardnessIdealMax, swg.CalciumHardnessMax, swg.CalciumHardnessTarget });
            Assert.Equal(new double[] { 60, 75, 90 }, new[] { swg.CyaMin, swg.CyaTarget, swg.CyaMax });

            var vinyl = ChemicalTypes.GetSuggestedValues(PoolBuildType.Vinyl, PoolChemistryType.Bleach, 0);
            // With the third argument at 0, the free chlorine target and shock are still 3 and 10,
            // so they are not a plain product of it.
            Assert.Equal(3, vinyl.FreeChlorineTarget);
            Assert.Equal(10, vinyl.FreeChlorineShock);
            Assert.Equal(0, vinyl.CalciumHardnessMin);
            Assert.Equal(45, vinyl.CyaTarget);
            Assert.Equal(7.6, vinyl.PhTarget);
        }

        [Fact]
        public void EffectsOf_BleachAndDryAcid()
        {
            // 64 oz of 6% bleach is scaled by 600/825 * 0.8487 * 0.8 to 31.6 oz
            var bleach = EffectsOf.Calculate(10000, Units.US, ChemicalAdditionType.Bleach, UnitOfMeasurement.FluidOunces, 64, 6);
            Assert.Equal(3.1, bleach.Single(e => e.Type.Value == ChemicalLevelType.FreeChlorine).Amount);
            Assert.Equal(5.1, bleach.Single(e => e.Type.Value == ChemicalLevelType.Salt).Amount);
            // Bleach raises every level it affects, free chlorine and salt alike.
            Assert.All(bleach, e => Assert.True(e.Raise));

            // 2 lb of dry acid is 32 oz: pH down 0.54, TA down 9.3
            var acid = EffectsOf.Calculate(10000, Units.US, ChemicalAdditionType.DryAcid, UnitOfMeasurement.Pounds, 2);
            var ph = acid.Single(e => e.Type.Value == ChemicalLevelType.Ph);
            Assert.False(ph.Raise);
            Assert.Equal(0.54, ph.Amount);
            Assert.Equal(9.3, acid.Single(e => e.Type.Value == ChemicalLevelType.TotalAlkalinity).Amount);

            // Format rounds to one decimal place: 3.46 gives 3.5 and 9.96 gives 10.
            Assert.Equal(3.5, EffectsOf.Format(3.46));
            Assert.Equal(10, EffectsOf.Format(9.96));
        }

        [Fact]
        public void FriendlyUnits_VolumesWeightsJugsAndBags()
        {
            // The expected text splits 200 as 128 + 64 + 8, the ounces in a US gallon, two quarts
            // and one cup.
            Assert.Equal("1 gallon, 2 quarts, 1 cup", 200.0.FriendlyVolume(Units.US));
            Assert.Equal("1.5 liters", FriendlyUnits.FriendlyVolume(1500, Units.Metric));
            // 40 splits into 32 for the 2 lbs and 8 left over, printed with the given "0.0"
            // pattern.
            Assert.Equal("2 lbs, 8.0 oz", 40.0.FriendlyWeight(Units.US, "0.0"));
            Assert.Equal("1.2 kg", FriendlyUnits.FriendlyWeight(1234, Units.Metric));
            Assert.Equal("None", FriendlyUnits.FriendlyWeight(0, Units.US));
            // 200 / 128 = 1.5625 jugs, shown as 1.6, while 7200 / 3600 is exactly 2.
            Assert.Equal("1.6 (128 oz) jugs", FriendlyUnits.FriendlyBleach(200, BleachJugSize.Oz128, Units.US));
            Assert.Equal("2 (3.6 liter) jugs", FriendlyUnits.FriendlyBleach(7200, BleachJugSize.Ml3600, Units.Metric));
            // 100 lb is two 40 lb bags with 20 lb left over.
            Assert.Equal("2 (40 lb) bags and 20 lb(s)", FriendlyUnits.FriendlySaltBags(100, Units.US));
            Assert.Equal("Balanced", FriendlyUnits.FriendlyCSI(-0.16));
            Assert.Equal("Scaling likely", FriendlyUnits.FriendlyCSI(0.7));
        }
    }
}
