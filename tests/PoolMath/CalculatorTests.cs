/*
 * Checks PoolMath's Calculator and ChemicalTypes against figures worked by hand, mostly for a
 * 10000-gallon pool in US units, covering chlorine, pH, alkalinity, calcium, stabilizer, salt,
 * borates, CSI and unit conversions. Tests pass readings and targets to static methods and check
 * the rounded Weight, Volume, acid or replace-water percentage that comes back. Where a form of
 * the dose is not given, or no dose applies, the expected value is -1. Fractional results use
 * xUnit's precision overload, which rounds both sides to the given number of places before
 * comparing.
 */
using PoolMath;
using Xunit;

namespace CydeBex.Tests.PoolMath
{
    // Expected values are worked out by hand from the formulas in Calculator.cs.
    public class CalculatorTests
    {
        [Fact]
        public void FreeChlorine_BleachPowderAndTradeStrength()
        {
            // 5 ppm in 10000 gal at 6%: 50000 / (75.71 * 6 + 0.746 * 36) = 103.9 oz
            var bleach = Calculator.CalculateFreeChlorine(SanitizerType.Bleach, 6, 2, 7, 10000, Units.US, Units.US);
            // 103.9 oz rounds to 104. Bleach is measured by volume only, so Weight is expected to
            // be -1, and 6% is not a trade strength.
            Assert.Equal(104, bleach.Volume);
            Assert.Equal(-1, bleach.Weight);
            Assert.False(bleach.ByTrade);

            // 12.5% is trade strength: the divisor is scaled by 1.02 - 0.008 * 12.5
            var trade = Calculator.CalculateFreeChlorine(SanitizerType.Bleach, 12.5, 2, 7, 10000, Units.US, Units.US);
            Assert.True(trade.ByTrade);
            // The divisor becomes (946.4 + 116.6) * 0.92 = 977.9, and 50000 / 977.9 = 51.1, which
            // rounds to 51.
            Assert.Equal(51, trade.Volume);

            // Dichlor: 50000 / 4149.03 = 12.05 oz, 11.27 oz by volume
            var dichlor = Calculator.CalculateFreeChlorine(SanitizerType.Dichlor, 0, 0, 5, 10000, Units.US, Units.US);
            // 12.05 and 11.27 round down to 12 and 11. Dichlor gets both forms, while trichlor is
            // expected to have no volume (-1).
            Assert.Equal(12, dichlor.Weight);
            Assert.Equal(11, dichlor.Volume);
            Assert.Equal(-1, Calculator.CalculateFreeChlorine(SanitizerType.Trichlor, 0, 0, 5, 10000, Units.US, Units.US).Volume);

            // Nothing is dosed when FC need not rise
            Assert.Equal(-1, Calculator.CalculateFreeChlorine(SanitizerType.Bleach, 6, 7, 5, 10000, Units.US, Units.US).Volume);
        }

        [Fact]
        public void FreeChlorine_SlamTargetAndSwgRunTime()
        {
            // SLAM: CYA 40 * 0.393 = 15.72, rounded to 16
            Assert.Equal(16, ChemicalTypes.GetSuggestedValues(PoolBuildType.Plaster, PoolChemistryType.Bleach, 40).FreeChlorineShock);

            // 3 ppm in 10000 gal is 83454.04 lb of water * 3 / 1e6 = 0.2504 lb of chlorine
            double lbs = Calculator.CalculateFcPpmToChlorineLbs(3, 10000, Units.US);
            // The unrounded 0.250362 lb is compared as 0.25036.
            Assert.Equal(0.25036, lbs, 5);
            // 100 * 0.2504 * 24 / 2 lb a day / 50 % = 6.01 hours
            Assert.Equal(6.0087, Calculator.CalculateSwgRuntime(2, 50, lbs), 4);
            // Going back the other way, 6.0087 hours at the same 2 lb a day and 50% should give
            // the starting 3 ppm, to two places.
            Assert.Equal(3.0, Calculator.CalculateSwgFcPpm(2, 50, 6.0087, 10000, Units.US), 2);
        }

        [Fact]
        public void Ph_UpAndDown()
        {
            // 7.2 -> 7.6 with TA 80: 4000 gal-pH * 0.98498 / 218.68 = 18.02 oz of soda ash
            var sodaAsh = Calculator.CalculatePh(PhUpType.SodaAsh, PhDownType.Baume31, 7.2, 7.6, 80, 0, 10000, Units.US, Units.US);
            // 18.02 oz rounds to 18. Soda ash also gets a volume, 16, which is below its weight.
            Assert.Equal(18, sodaAsh.Weight);
            Assert.Equal(16, sodaAsh.Volume);

            // Borates add to the buffer: borax with 30 ppm borates needs 50.07 oz
            var borax = Calculator.CalculatePh(PhUpType.Borax, PhDownType.Baume31, 7.2, 7.6, 80, 30, 10000, Units.US, Units.US);
            // Both the product and the borates argument (30 instead of 0) differ from the soda ash
            // call, and 50.07 oz rounds to 50.
            Assert.Equal(50, borax.Weight);

            // 7.8 -> 7.4: 31.45% acid is 11.54 fl oz; dry acid 15.51 oz by weight
            var acid = Calculator.CalculatePh(PhUpType.SodaAsh, PhDownType.Baume31, 7.8, 7.4, 80, 0, 10000, Units.US, Units.US);
            // With a falling pH the PhDownType argument applies. 31.45% acid is liquid, so Volume
            // is 12 (from 11.54) and Weight is -1.
            Assert.Equal(12, acid.Volume);
            Assert.Equal(-1, acid.Weight);
            var dryAcid = Calculator.CalculatePh(PhUpType.SodaAsh, PhDownType.DryAcid, 7.8, 7.4, 80, 0, 10000, Units.US, Units.US);
            // Dry acid gets both forms: 15.51 oz rounds to 16 by weight, and 10 by volume.
            Assert.Equal(16, dryAcid.Weight);
            Assert.Equal(10, dryAcid.Volume);
        }

        [Fact]
        public void TotalAlkalinity_RaisesWithBakingSoda()
        {
            // 20 ppm * 10000 / 4259.15 = 46.96 oz, 37.51 by volume
            var result = Calculator.CalculateTotalAlkalinity(80, 100, 10000, Units.US, Units.US);
            // 46.96 and 37.51 round up to 47 and 38.
            Assert.Equal(47, result.Weight);
            Assert.Equal(38, result.Volume);
            // Lowering TA from 100 to 80 is expected to give no baking soda (-1).
            Assert.Equal(-1, Calculator.CalculateTotalAlkalinity(100, 80, 10000, Units.US, Units.US).Weight);
        }

        [Fact]
        public void CalciumHardness_RaiseInMetricAndWaterReplacement()
        {
            // 40000 L is truncated to 10566 gal; 100 ppm * 10566 / 6754.11 = 156.4 oz = 4435 g
            var raise = Calculator.CalculateCH(100, CalciumHardnessType.CalciumChloride, 200, 300, 40000, Units.Metric, Units.Metric);
            // 156.44 oz times 28.35 g per oz is 4435, so a metric Weight is in grams.
            Assert.Equal(4435, raise.Weight);
            Assert.False(raise.ReplaceWater);

            // 500 -> 300 with 100 ppm fill water: replace 100 - 200 / 400 * 100 = 50%
            var lower = Calculator.CalculateCH(100, CalciumHardnessType.CalciumChloride, 500, 300, 10000, Units.US, Units.US);
            Assert.True(lower.ReplaceWater);
            Assert.Equal(50, lower.ReplaceWaterPercentage);

            // The fill water is harder than the target: no percentage applies
            Assert.Equal(-1, Calculator.CalculateCH(400, CalciumHardnessType.CalciumChloride, 500, 300, 10000, Units.US, Units.US).ReplaceWaterPercentage);
        }

        [Fact]
        public void Cya_DryLiquidAndReplacement()
        {
            // 20 ppm * 10000 / 7489.51 = 26.70 oz of dry stabilizer
            var dry = Calculator.CalculateCya(CyaType.DryStabilizer, 30, 50, 10000, Units.US, Units.US);
            // 26.70 oz rounds to 27. The volume, 28, comes out above the weight.
            Assert.Equal(27, dry.Weight);
            Assert.Equal(28, dry.Volume);

            var liquid = Calculator.CalculateCya(CyaType.LiquidStabilizer, 30, 50, 10000, Units.US, Units.US);
            // Liquid stabilizer is given by volume only.
            Assert.Equal(69, liquid.Volume);
            Assert.Equal(-1, liquid.Weight);

            // 80 -> 50: 100 - 62.5 = 37.5, rounded to 38%
            Assert.Equal(38, Calculator.CalculateCya(CyaType.DryStabilizer, 80, 50, 10000, Units.US, Units.US).ReplaceWaterPercentage);
        }

        [Fact]
        public void Salt_RaiseInPoundsAndReplacement()
        {
            // 1200 ppm * 10000 / 7468.64 = 1606.7, / 16 = 100.4 lb
            var raise = Calculator.CalculateSalt(2000, 3200, 10000, Units.US, Units.US);
            // WeightOz is expected to be 1600, the rounded 100 lb times 16, not the 1606.7 oz
            // worked out before dividing.
            Assert.Equal(100, raise.Weight);
            Assert.Equal(1600, raise.WeightOz);

            // 4000 to 3000 ppm: 100 - 3000 / 4000 * 100 = 25%. This call takes no fill-water
            // reading.
            Assert.Equal(25, Calculator.CalculateSalt(4000, 3000, 10000, Units.US, Units.US).ReplaceWaterPercentage);
        }

        [Fact]
        public void Borates_AcidOffsetByProduct()
        {
            // Borax: 30 ppm * 10000 / 849.271 = 353.2 oz, with 353.2 * 0.4765 = 168 fl oz of acid
            var borax = Calculator.CalculateBorates(BoratesType.Borax, 0, 30, 10000, Units.US, Units.US);
            // 353.2 oz rounds to 353 by weight and 339 by volume. The acid is 353.2 * 0.4765 = 168
            // fl oz.
            Assert.Equal(353, borax.Weight);
            Assert.Equal(339, borax.Volume);
            Assert.Equal(168, borax.MuriaticAcid);

            // Boric acid needs no acid
            var boric = Calculator.CalculateBorates(BoratesType.BoricAcid, 0, 30, 10000, Units.US, Units.US);
            Assert.Equal(229, boric.Weight);
            Assert.Equal(0, boric.MuriaticAcid);

            // 60 to 30 ppm means replacing half the water.
            Assert.Equal(50, Calculator.CalculateBorates(BoratesType.Borax, 60, 30, 10000, Units.US, Units.US).ReplaceWaterPercentage);
        }

        [Fact]
        public void Csi_FromReadings()
        {
            // 80 F is truncated to 26 C
            Assert.Equal(-0.16, Calculator.CalculateCSI(7.5, 80, 300, 40, 1000, 0, 80, Units.US));
            // With metric units, the temperature argument is read in C directly.
            Assert.Equal(0.02, Calculator.CalculateCSI(7.8, 90, 350, 70, 3200, 50, 29, Units.Metric));
            // pH out of range, and CH of zero
            Assert.Equal(-1, Calculator.CalculateCSI(5.5, 80, 300, 40, 1000, 0, 80, Units.US));
            Assert.Equal(0, Calculator.CalculateCSI(7.5, 80, 0, 40, 1000, 0, 80, Units.US));
        }

        [Fact]
        public void Conversions_VolumeAndSmallestUnits()
        {
            // 10000 gal times 3.78541 L per gal.
            Assert.Equal(37854.1, Calculator.ConvertVolume(10000, Units.US, Units.Metric), 1);
            Assert.Equal(264.172, Calculator.ConvertVolume(1000, Units.Metric, Units.US), 3);
            Assert.Equal(1000.0, Calculator.ConvertVolume(1000, Units.Imperial, Units.Imperial), 0);
            // The smallest units are millilitres for volume and grams for weight.
            Assert.Equal(3785.41, Calculator.NormalizeAmountToSmallest(UnitOfMeasurement.Gallons, 1), 2);
            Assert.Equal(453.59237, Calculator.NormalizeAmountToSmallest(UnitOfMeasurement.Pounds, 1), 5);
            Assert.Equal(Units.Metric, Calculator.GetUnits(UnitOfMeasurement.Kilograms));
            // 12.5 ml is expected to print as "13 ml", rounded up rather than to the even 12,
            // while a US weight of 7.5 keeps its decimal.
            Assert.Equal("13 ml", Calculator.FormatVolume(12.5, Units.Metric));
            Assert.Equal("7.5 oz", Calculator.FormatWeight(7.5, Units.US));
        }
    }
}
