/*
 * Turns pool water test readings and targets into chemical doses, and supplies the unit
 * conversions and display formatting those doses use. Each dosing calculation has an instance
 * overload that passes PoolVolume, PoolVolumeUnits and CalculationResultUnits to a static
 * overload, so those three properties must be set before an instance overload is called. The
 * static dosing overloads convert the volume to US gallons with GetGallons and multiply the
 * reading change by it. Most then divide by a per-product constant to get ounces and pass that
 * through the Localize helpers, which convert to the result units and round. Results come back in
 * nested result classes whose Weight, Volume and ReplaceWaterPercentage default to -1 where no
 * value applies.
 */
using System;
using System.Collections.Generic;

namespace PoolMath
{
    /// <summary>
    /// Holds the pool volume and unit choices that the instance overloads forward; every conversion
    /// and formula method is static and needs no instance.
    /// </summary>
    public class Calculator
    {

        /// <summary>
        /// Pool size in PoolVolumeUnits; only the instance overloads read it, passing it as the
        /// volume argument.
        /// </summary>
        public double PoolVolume { get; set; }
        public Units PoolVolumeUnits { get; set; }
        /// <summary>
        /// Passed as toUnit by the instance overloads, so it decides which unit system the returned
        /// amounts are in.
        /// </summary>
        public Units CalculationResultUnits { get; set; }

        public static string FormatVolume(double volume, Units toUnit)
        {
            // Values below 10 keep one decimal and larger ones are whole numbers, e.g. 7.25 gives
            // "7.3 ml" and 12.6 gives "13 ml". ToString uses the current culture, so the decimal
            // separator may be a comma. Any unit other than Metric gets "oz", Imperial included.
            var format = volume < 10 ? "0.0" : "0";
            return $"{volume.ToString(format)} {(toUnit == Units.Metric ? "ml" : "oz")}";
        }

        public static string FormatPercentVolume(double volume)
        {
            // Same one-decimal-below-10 rule as FormatVolume, with a percent sign in place of a
            // unit.
            var format = volume < 10 ? "0.0" : "0";
            return $"{volume.ToString(format)} %";
        }

        public static string FormatWeight(double weight, Units toUnit)
        {
            // Grams for Metric, ounces for any other unit; the number is shown as given, so
            // callers convert it first.
            var format = weight < 10 ? "0.0" : "0";
            return $"{weight.ToString(format)} {(toUnit == Units.Metric ? "g" : "oz")}";
        }

        public static string FormatLargeWeight(double weight, Units toUnit)
        {
            var format = weight < 10 ? "0.0" : "0";
            // Kilograms versus pounds, e.g. 2.04 with Metric gives "2.0 kg".
            return $"{weight.ToString(format)} {(toUnit == Units.Metric ? "kg" : "lbs")}";
        }

        /// <summary>
        /// Convert Gallons To Fluid Ounces
        /// </summary>
        public static double GallonsToFluidOz(double gallons)
        {
            return gallons * 128.0;
        }

        /// <summary>
        /// Convert Gallons To Milliliters
        /// </summary>
        public static double GallonsToMilliliters(double gallons)
        {
            return gallons * 3785.41;
        }

        /// <summary>
        /// Convert Gallons To Liters
        /// </summary>
        public static double GallonsToLiters(double gallons)
        {
            return gallons * 3.78541;
        }

        /// <summary>
        /// Convert Fluid Ounces To Milliliters
        /// </summary>
        public static double FluidOzToMilliliters(double oz)
        {
            // NormalizeAmountToSmallest uses this for its FluidOunces case.
            return oz * 29.5735295625001;
        }

        /// <summary>
        /// Convert Liters To milliliters
        /// </summary>
        public static double LitersToMilliliters(double l)
        {
            return l * 1000.0;
        }

        /// <summary>
        /// Convert Liters To Gallon
        /// </summary>
        public static double LitersToGallons(double l)
        {
            return l * 0.264172;
        }

        /// <summary>
        /// Convert Milliliters To Fluid Oz
        /// </summary>
        public static double MillilitersToFluidOz(double l)
        {
            // ConvertStandardChlorine calls this with 1 to get the per-milliliter factor 0.033814.
            return l * 0.033814;
        }

        /// <summary>
        /// Convert Pounds To Grams
        /// </summary>
        public static double PoundsToGrams(double pound)
        {
            return pound * 453.59237;
        }

        /// <summary>
        /// Convert Ounces To Grams
        /// </summary>
        public static double OzToGrams(double oz)
        {
            return oz * 28.349523125;
        }

        /// <summary>
        /// Convert Grams To Ounces
        /// </summary>
        public static double GramsToOz(double g)
        {
            return g * 0.035274;
        }

        /// <summary>
        /// Convert Pounds To Ounces
        /// </summary>
        public static double PoundsToOz(double lbs)
        {
            return lbs * 16.0;
        }


        /// <summary>
        /// Convert Kilograms To Grams
        /// </summary>
        public static double KilogramsToGrams(double kg)
        {
            return kg * 1000.0;
        }

        /// <summary>
        /// Convert Imperial Fluid Ounces To Fluid Ounces
        /// </summary>
        public static double ImpFluidOzToFluidOz(double oz)
        {
            return oz * 0.96076;
        }

        /// <summary>
        /// Convert Imperial Gallons To Us Gallon
        /// </summary>
        public static double ImpGallonsToGallons(double impGallons)
        {
            // ConvertVolume and PoolVolumeToPounds use this factor; GetGallons also uses it but
            // truncates the result.
            return impGallons * 1.20095;
        }

        /// <summary>
        /// Convert Us Gallons to Pounds
        /// </summary>
        public static double GallonsToPounds(double gallons)
        {
            // Same factor as the last step of PoolVolumeToPounds.
            return gallons * 8.345404;
        }

        /// <summary>
        /// Converts a pool volume in any unit to US gallons and then to pounds of water;
        /// CalculateFcPpmToChlorineLbs builds on this. Example: 1000 liters gives 264.172 gallons
        /// and about 2204.6 pounds.
        /// </summary>
        public static double PoolVolumeToPounds(double volume, Units volumeUnits)
        {
            // US, and any unit other than Metric or Imperial, is taken as gallons unchanged.
            double gallons = volume;

            if (volumeUnits == Units.Metric)
            {
                gallons = LitersToGallons(volume);
            }
            else if (volumeUnits == Units.Imperial)
            {
                gallons = ImpGallonsToGallons(volume);
            }

            // Unlike GetGallons, this does not truncate to whole gallons.
            return gallons * 8.345404;
        }

        /// <summary>
        /// Convert Celsius To Fahrenheit
        /// </summary>
        public static double CelsiusToFahrenheit(double c)
        {
            return c * 1.8 + 32.0;
        }

        /// <summary>
        /// Convert kmph To mph
        /// </summary>
        public static double KmPerHourToMilesPerHour(double kmph) { return kmph * 0.62137119223733; }

        /// <summary>
        /// Convert Millimeters To Inches
        /// </summary>
        public static double MillimetersToInches(double mm) { return mm * 0.0393701; }

        /// <summary>
        /// Convert Meters To Millimeters
        /// </summary>
        public static double MetersToMillimeters(double m) { return m * 1000.0; }

        /// <summary>
        /// Convert Centimeters To Millimeters
        /// </summary>
        public static double CentimetersToMillimeters(double m) { return m * 10.0; }

        /// <summary>
        /// Convert Ccf to Liters (Cubic Feet x 2,832 Liter)
        /// </summary>
        public static double CCFToLiters(double ccf) { return ccf * 2832.0; }

        /// <summary>
        /// Convert Ccf to US Gallons (Cubic Feet x 748 Gallon)
        /// </summary>
        public static double CCFToGallons(double ccf) { return ccf * 748.0; }

        /// <summary>
        /// Convert Cubic Feet to Therms (CCF * 100)
        /// </summary>
        public static double CubicFeetToTherms(double cubicFeet) { return cubicFeet / 100.0; }

        /// <summary>
        /// Rounds the amount given to the nearest value provided
        /// </summary>
        /// <param name="amountToRound">Amount to round</param>
        /// <param name="nearestOf">Nearest Value to round to</param>
        /// <param name="fairness">Custom rounding value</param>
        /// <returns>Rounded number</returns>
        public static double RoundToNearest(double amountToRound, double nearestOf, double fairness = .50)
        {
            // Rounds to the nearest multiple of nearestOf; fairness 0.5 gives round-half-up.
            // Example: 7.3 to nearest 0.5 is Floor(14.6 + 0.5) * 0.5 = 7.0. A nearestOf of zero
            // divides by zero.
            return Math.Floor((amountToRound / nearestOf) + fairness) * nearestOf;
        }

        /// <summary>
        /// Puts volumes in milliliters and weights in grams. Example: 2 pounds gives 907.18474
        /// grams. Grams, milliliters and any unlisted unit pass through unchanged.
        /// </summary>
        public static double NormalizeAmountToSmallest(UnitOfMeasurement unit, double amount)
        {
            switch (unit)
            {
                case UnitOfMeasurement.Gallons:
                    return GallonsToMilliliters(amount);

                case UnitOfMeasurement.FluidOunces:
                    return FluidOzToMilliliters(amount);

                case UnitOfMeasurement.Liters:
                    return LitersToMilliliters(amount);

                case UnitOfMeasurement.Pounds:
                    return PoundsToGrams(amount);

                case UnitOfMeasurement.Ounces:
                    return OzToGrams(amount);

                case UnitOfMeasurement.Kilograms:
                    return KilogramsToGrams(amount);

                case UnitOfMeasurement.Grams:
                case UnitOfMeasurement.Milliliters:
                default:
                    return amount;
            }
        }

        /// <summary>
        /// Converts a volume to US gallons for the dosing formulas. Metric and Imperial results are
        /// truncated toward zero by the int cast, while US volumes keep their fraction, and any
        /// other unit is returned unchanged.
        /// </summary>
        private static double GetGallons(double volume, Units fromUnit)
        {
            if (fromUnit == Units.Metric)
            {
                // Example: 1000 liters gives 264.17, truncated to 264.
                return (int)(volume / 3.78541);
            }
            else if (fromUnit == Units.Imperial)
            {
                return (int)ImpGallonsToGallons(volume);
            }

            return volume;
        }

        /// <summary>
        /// Turns an ounce weight into the result unit. Metric gives whole grams rounded half up;
        /// any other unit gives ounces with one decimal below 10 and whole ounces above. Example:
        /// 3.456 oz gives Floor(97.975 + 0.5) = 98 g, or 3.5 oz. Math.Round defaults to
        /// round-half-to-even, so 2.25 becomes 2.2, unlike the half-up Floor(x + 0.5) used
        /// elsewhere.
        /// </summary>
        private static double LocalizeWeightOunces(double oz, Units toUnit)
        {
            if (toUnit == Units.Metric)
            {
                return Math.Floor(oz * 28.3495 + 0.5);
            }

            if (oz < 10)
            {
                return Math.Round(oz, 1);
            }

            return Math.Floor(oz + 0.5);
        }

        /// <summary>
        /// Only CalculateSalt calls this, with an amount its code names in ounces. Non-metric
        /// results are divided by 16 and rounded half up, e.g. 500 gives Floor(31.25 + 0.5) = 31.
        /// Metric results are multiplied by 0.0283495 and rounded half up, e.g. 500 gives 14.
        /// </summary>
        private static double LocalizeWeightPounds(double pounds, Units toUnit)
        {
            if (toUnit == Units.Metric)
            {
                return Math.Floor(pounds * 0.0283495 + 0.5);
            }
            return Math.Floor(pounds / 16.0 + 0.5);
        }

        /// <summary>
        /// Turns a US fluid-ounce volume into the result unit. Metric gives milliliters rounded
        /// half up. Imperial is first scaled by 1.04084, and then every non-metric value gets one
        /// decimal below 10 and whole ounces above. Example: 20 oz gives 591 ml, or 20.8168 rounded
        /// to 21 for Imperial.
        /// </summary>
        private static double LocalizeVolumeOunces(double ounces, Units toUnit)
        {
            if (toUnit == Units.Metric)
            {
                return Math.Floor(ounces * 29.5735 + 0.5);
            }
            else if (toUnit == Units.Imperial)
            {
                // This factor is close to the inverse of ImpFluidOzToFluidOz's 0.96076, so there
                // are more imperial ounces than US ounces in the same volume.
                ounces *= 1.04084;
            }

            if (ounces < 10)
            {
                return Math.Round(ounces, 1);
            }

            return Math.Floor(ounces + 0.5);
        }

        /// <summary>
        /// Rounds a gallon figure for display. Metric example: 10000 gallons gives Floor(13368.05 +
        /// 0.5) * 100 = 1336800. Otherwise Imperial is first scaled by 0.832674, then values below
        /// 1000 round to the nearest 10 and larger ones to the nearest 100, e.g. 12345 gives 12300.
        /// </summary>
        private static double LocalizeGallons(double gallons, Units toUnit)
        {
            if (toUnit == Units.Metric)
            {
                return Math.Floor(gallons / 7.48052 * 10.0 + 0.5) * 100;
            }
            else if (toUnit == Units.Imperial)
            {
                gallons *= 0.832674;
            }

            if (gallons < 1000)
            {
                return Math.Floor(gallons / 10.0 + 0.5) * 10.0;
            }

            return Math.Floor(gallons / 100.0 + 0.5) * 100.0;
        }

        /// <summary>
        /// Turns a bleach volume into the milliliters of chlorine it holds. Any non-metric amount,
        /// Imperial included, is treated as US ounces and multiplied by the rounded
        /// FluidOzToMilliliters factor. Example: 10 oz at 8 percent gives 295.735 * 0.08 = 23.66
        /// ml.
        /// </summary>
        public static double StandardizeChlorine(double bleachAmount, double bleachPercent, Units fromUnit)
        {
            if (fromUnit != Units.Metric)
            {
                bleachAmount *= 29.5735;
            }

            return bleachAmount * (bleachPercent / 100);
        }

        /// <summary>
        /// Takes milliliters back to the result unit: Metric returns them unchanged, and any other
        /// unit gives fluid ounces at 0.033814 per ml. The percentage is not reapplied.
        /// </summary>
        public static double ConvertStandardChlorine(double amount, Units toUnit)
        {
            if (toUnit == Units.Metric)
            {
                return amount;
            }

            return amount * MillilitersToFluidOz(1);
        }

        /// <summary>
        /// Converts a whole-number volume between unit systems by way of US gallons. Example: 1000
        /// liters to Imperial gives 264.172 * 0.832674 = 219.97. An unrecognized fromUnits leaves
        /// gallons at 0, and an unrecognized toUnits returns US gallons.
        /// </summary>
        public static double ConvertVolume(long amount, Units fromUnits, Units toUnits)
        {
            double gallons = 0.0;

            if (fromUnits == Units.US)
            {
                gallons = amount;
            }
            else if (fromUnits == Units.Metric)
            {
                gallons = LitersToGallons(amount);
            }
            else if (fromUnits == Units.Imperial)
            {
                gallons = ImpGallonsToGallons(amount);
            }

            if (toUnits == Units.Metric)
            {
                return GallonsToLiters(gallons);
            }
            else if (toUnits == Units.US)
            {
                return gallons;
            }
            else if (toUnits == Units.Imperial)
            {
                // 0.832674 is close to the inverse of the 1.20095 used by ImpGallonsToGallons.
                return gallons * 0.832674;
            }

            return gallons;
        }

        /// <summary>
        /// Pounds become ounces, are divided by US gallons and are multiplied by 7489.4, the same
        /// constant as the ChlorineGas and SWG entries in CalculateFreeChlorine. Example: 1 lb in
        /// 10000 gallons gives 16 / 10000 * 7489.4 = 11.98 ppm. A zero volume gives infinity or
        /// NaN, not an exception.
        /// </summary>
        public static double CalculateChlorineLbsToFcPpm(double chlorineLbs, long poolVolume, Units poolVolumeUnit)
        {
            // - Calculate Chlorine
            double volumeUs = ConvertVolume(poolVolume, poolVolumeUnit, Units.US);
            double chlorineOz = PoundsToOz(chlorineLbs);
            double chlorineFcPpm = chlorineOz / volumeUs * 7489.4;

            return chlorineFcPpm;
        }

        /// <summary>
        /// Goes the other way from CalculateChlorineLbsToFcPpm, but by a different route: it treats
        /// ppm as parts per million of the water's weight in pounds. Example: 5 ppm in 10000 US
        /// gallons gives 5e-6 * 83454.04 = 0.417 lb.
        /// </summary>
        public static double CalculateFcPpmToChlorineLbs(double fcPpm, long poolVolume, Units poolVolumeUnit)
        {
            // - Calculate Chlorine
            double volumeLbs = PoolVolumeToPounds(poolVolume, poolVolumeUnit);
            double chlorineLbs = fcPpm / 1000000 * volumeLbs;

            return chlorineLbs;
        }

        /// <summary>
        /// Scales swgPoundsPerDay by the share of the day in swgHours and by swgCellPercent, then
        /// converts the pounds to ppm through CalculateChlorineLbsToFcPpm. Example: 1.5 lb/day at
        /// 60 percent for 12 hours gives 0.5 * 1.5 * 0.6 = 0.45 lb.
        /// </summary>
        public static double CalculateSwgFcPpm(double swgPoundsPerDay, double swgCellPercent, double swgHours, long poolVolume, Units poolVolumeUnit)
        {
            double chlorineLbs = ((swgHours / 24.0) * swgPoundsPerDay) * (swgCellPercent / 100.0);
            double chlorineOz = PoundsToOz(chlorineLbs);

            return CalculateChlorineLbsToFcPpm(chlorineLbs, poolVolume, poolVolumeUnit);
        }

        /// <summary>
        /// Same pounds formula as CalculateSwgFcPpm, returned without the ppm step.
        /// </summary>
        public static double CalculateSwgChlorineLbs(double swgPoundsPerDay, double swgCellPercent, double swgHours)
        {
            return ((swgHours / 24.0) * swgPoundsPerDay) * (swgCellPercent / 100.0);
        }

        /// <summary>
        /// Solves CalculateSwgChlorineLbs's formula for the hours. Example: 0.45 lb at 1.5 lb/day
        /// and 60 percent gives 1080 / 1.5 / 60 = 12 hours. A zero rate or percentage gives
        /// infinity or NaN.
        /// </summary>
        public static double CalculateSwgRuntime(double swgPoundsPerDay, double swgCellPercent, double chlorineLbs)
        {
            // = (100 * Lbs * 24) / SWG_Lbs_Per_Day/ SWG_lbs_cell_Percent
            return (100 * chlorineLbs * 24) / swgPoundsPerDay / swgCellPercent;
        }

        /// <summary>
        /// Solves the same formula for the cell percentage; the numbers above with 12 hours give
        /// 60.
        /// </summary>
        public static double CalculateSwgCellPercent(double swgPoundsPerDay, double swgRunTime, double chlorineLbs)
        {
            // = (100 * Lbs * 24) / SWG_Lbs_Per_Day / SWG_RUNTIME
           return (100 * chlorineLbs * 24) / swgPoundsPerDay / swgRunTime;
        }

        public FreeChlorineCalculationResult CalculateFreeChlorine(SanitizerType sanitizerType, double bleachPercent, double fromFc, double toFc)
        {
            return CalculateFreeChlorine(sanitizerType, bleachPercent, fromFc, toFc, PoolVolume, PoolVolumeUnits, CalculationResultUnits);
        }

        /// <summary>
        /// Computes the sanitizer needed to raise free chlorine from fromFc to toFc. Liquid uses a
        /// strength-based bleach formula; every other type divides by its SPB constant to get a
        /// weight, plus a volume when SOR holds a positive factor. When fromFc is not below toFc,
        /// Weight and Volume stay -1, but ByTrade is still set.
        /// </summary>
        public static FreeChlorineCalculationResult CalculateFreeChlorine(SanitizerType sanitizerType, double bleachPercent, double fromFc, double toFc, double volume, Units volumeFromUnit, Units toUnit)
        {
            var result = new FreeChlorineCalculationResult();
            result.Unit = toUnit;

            // Divisors per non-liquid type. Any non-Liquid type without an entry makes the lookup
            // throw KeyNotFoundException.
            var SPB = new Dictionary<SanitizerType, double>
            {
                [SanitizerType.Trichlor] = 6854.95,
                [SanitizerType.Dichlor] = 4149.03,
                [SanitizerType.CalHypo48] = 3565.44,
                [SanitizerType.CalHypo53] = 3936.84,
                [SanitizerType.CalHypo65] = 4828.12,
                [SanitizerType.CalHypo73] = 5422.41,
                [SanitizerType.LithiumHypo] = 2637.5,
                [SanitizerType.ChlorineGas] = 7489.4,
                [SanitizerType.SWG] = 7489.4
            };

            // Factors that turn the computed weight into a volume; an entry of -1 makes Volume -1.
            var SOR = new Dictionary<SanitizerType, double>
            {
                [SanitizerType.Trichlor] = -1,
                [SanitizerType.Dichlor] = .9351,
                [SanitizerType.CalHypo48] = .9352,
                [SanitizerType.CalHypo53] = .9352,
                [SanitizerType.CalHypo65] = .9352,
                [SanitizerType.CalHypo73] = .9352,
                [SanitizerType.LithiumHypo] = .9780,
                [SanitizerType.ChlorineGas] = -1,
                [SanitizerType.SWG] = -1
            };

            double bleach = bleachPercent;

            // Strengths above 9 percent set this flag and also get the extra modifier in the
            // liquid formula.
            result.ByTrade = bleach > 9.0 ? true : false;

            if (fromFc < toFc)
            {
                if (sanitizerType == SanitizerType.Liquid)
                {
                    // Ounces of bleach are the ppm increase times whole gallons over a divisor
                    // that grows with strength. Example: 6 percent, 10000 gallons, 0 to 5 ppm
                    // gives a divisor of 454.26 + 26.856 = 481.116, so 50000 / 481.116 = 103.9 oz.
                    // Above 9 percent the divisor is also multiplied by 1.02 - 0.008 * percent,
                    // e.g. 0.9 at 15 percent. A 0 percent strength divides by zero.
                    double bleachOz = (toFc - fromFc) * GetGallons(volume, volumeFromUnit) / ((75.71 * bleach + 0.746 * bleach * bleach) *
                        (bleach > 9.0 ? 1.02 - 0.008 * bleach : 1)); // modifier for trade bleach

                    result.Volume = LocalizeVolumeOunces(bleachOz, toUnit);
                }
                else
                {
                    // Example: Trichlor from 0 to 5 ppm in 10000 gallons gives 50000 / 6854.95 =
                    // 7.29 oz.
                    double powderWeight = (toFc - fromFc) * GetGallons(volume, volumeFromUnit) / SPB[sanitizerType];

                    result.Weight = LocalizeWeightOunces(powderWeight, toUnit);

                    if (SOR[sanitizerType] < 0)
                    {
                        result.Volume = -1;
                    }
                    else
                    {
                        result.Volume = LocalizeVolumeOunces(powderWeight * SOR[sanitizerType], toUnit);
                    }
                }
            }

            return result;
        }

        public PhCalculationResult CalculatePh(PhUpType phUpType, PhDownType phDownType, double fromPh, double toPh,
            int fromTA, int fromBorates)
        {
            return CalculatePh(phUpType, phDownType, fromPh, toPh, fromTA, fromBorates, PoolVolume, PoolVolumeUnits, CalculationResultUnits);
        }

        /// <summary>
        /// Computes a pH-up or pH-down dose. The pH change times whole gallons is weighted by a TA
        /// factor and, separately, by a borate factor, and both factors are polynomials in the
        /// midpoint pH. The sum over the product's divisor is the dose in ounces. Equal pH values
        /// return the -1 defaults.
        /// </summary>
        public static PhCalculationResult CalculatePh(PhUpType phUpType, PhDownType phDownType, double fromPh, double toPh,
            int fromTA, int fromBorates, double volume, Units volumeFromUnit, Units toUnit)
        {
            var result = new PhCalculationResult();
            result.Unit = toUnit;

            // Multipliers for each down type other than DryAcid, which has its own branch. Any
            // other type without an entry throws on lookup.
            var MPKGAL = new Dictionary<PhDownType, double>
            {
                [PhDownType.Baume15] = 2.00,
                [PhDownType.Baume28] = 1.11111,
                [PhDownType.Baume31] = 1.00,
                [PhDownType.Baume34] = 0.909091,
                [PhDownType.MuriaticAcid14] = 2.16897,
                [PhDownType.MuriaticAcid29] = 1.08448

            };

            double phRise = toPh - fromPh;
            // From here phRise holds the pH change times gallons, and it is negative when lowering
            // pH.
            phRise *= GetGallons(volume, volumeFromUnit);

            // mph is reused: first as the average pH fed to the polynomials, later as the dose in
            // ounces.
            double mph = (fromPh + toPh) / 2.0;

            // Scales with TA: a cubic in the midpoint pH, times fromTA plus 13.91, over 114.6.
            double mTA = ((192.1626000 + -60.1221 * mph + 6.0752 * mph * mph + -0.1943 * mph * mph * mph) * (fromTA + 13.91)) / 114.6;
            double mBorates = (-5.4762590 + 2.4142920 * mph + -0.3558820 * mph * mph + 0.0175500 * mph * mph * mph) * fromBorates;
            // The borate term takes the change-times-gallons factor but not mTA, because phRise
            // gets mTA only on the next step; swapping the two lines would put mTA into the borate
            // term.
            mBorates *= phRise;

            phRise *= mTA;

            if (fromPh < toPh)
            {
                if (phUpType == PhUpType.SodaAsh)
                {

                    // Both terms share the divisor, so this equals (phRise + mBorates) / 218.68;
                    // the volume is 0.8715 of the weight figure.
                    mph = phRise / 218.68 + mBorates / 218.68;
                    result.Volume = LocalizeVolumeOunces(mph * 0.8715, toUnit);
                    result.Weight = LocalizeWeightOunces(mph , toUnit);

                }
                else if (phUpType == PhUpType.Borax)
                {
                    mph = phRise / 110.05 + mBorates / 110.05;
                    result.Volume = LocalizeVolumeOunces(mph * 0.9586, toUnit);
                    result.Weight = LocalizeWeightOunces(mph , toUnit);
                }
            }
            else if (fromPh > toPh)
            {
                // These types get only a Volume, so Weight stays -1.
                if (phDownType != PhDownType.DryAcid)
                {
                    // Dividing the negative phRise by -240.15 makes the dose positive before the
                    // multiplier, e.g. Baume15 needs twice the Baume31 amount.
                    mph = phRise / -240.15 * MPKGAL[phDownType] + mBorates / -240.15 * MPKGAL[phDownType];
                    result.Volume = LocalizeVolumeOunces(mph, toUnit);
                }
                else
                {
                    mph = phRise / -178.66 + mBorates / -178.66;
                    result.Volume = LocalizeVolumeOunces(mph * 0.6657, toUnit);
                    result.Weight = LocalizeWeightOunces(mph, toUnit);
                }
            }


            return result;
        }

        public TotalAlkalinityCalculationResult CalculateTotalAlkalinity(int fromTA, int toTA)
        {
            return CalculateTotalAlkalinity(fromTA, toTA, PoolVolume, PoolVolumeUnits, CalculationResultUnits);
        }

        /// <summary>
        /// Raises TA only; a lower or equal target returns the -1 defaults. Example: 80 to 100 in
        /// 10000 gallons gives 200000 / 4259.15 = 46.96 oz, reported as a weight of 47 oz or 1331
        /// g.
        /// </summary>
        public static TotalAlkalinityCalculationResult CalculateTotalAlkalinity(int fromTA, int toTA, double volume, Units volumeFromUnit, Units toUnit)
        {
            var result = new TotalAlkalinityCalculationResult();
            result.Unit = toUnit;

            if (fromTA < toTA)
            {
                double productOz = (toTA - fromTA) * GetGallons(volume, volumeFromUnit) / 4259.15;

                result.Volume = LocalizeVolumeOunces(productOz * 0.7988, toUnit);
                result.Weight = LocalizeWeightOunces(productOz,  toUnit);
            }

            return result;
        }

        public CalciumHardnessCalculationResult CalculateCH(int fillCH, CalciumHardnessType chType, int fromCH, int toCH)
        {
            return CalculateCH(fillCH, chType, fromCH, toCH, PoolVolume, PoolVolumeUnits, CalculationResultUnits);
        }

        /// <summary>
        /// Raises calcium hardness with one of two products, or reports the share of water to
        /// replace when lowering it. Any type other than CalciumChlorideDihydrate uses the second
        /// divisor.
        /// </summary>
        public static CalciumHardnessCalculationResult CalculateCH(int fillCH, CalciumHardnessType chType, int fromCH, int toCH, double volume, Units volumeInUnit, Units toUnit)
        {
            var result = new CalciumHardnessCalculationResult();
            result.Unit = toUnit;

            if (fromCH < toCH)
            {
                double productOz;
                if (chType == CalciumHardnessType.CalciumChlorideDihydrate)
                {
                    productOz = (toCH - fromCH) * GetGallons(volume, volumeInUnit) / 5098.82;
                    result.Volume = LocalizeVolumeOunces(productOz * 0.7988, toUnit);
                    result.Weight = LocalizeWeightOunces(productOz , toUnit);
                }
                else
                {
                    productOz = (toCH - fromCH) * GetGallons(volume, volumeInUnit) / 6754.11;
                    result.Volume = LocalizeVolumeOunces(productOz * 1.148, toUnit);
                    result.Weight = LocalizeWeightOunces(productOz , toUnit);
                }
            }
            else
            {
                // Equal values need no change: ReplaceWater stays false and the percentage -1.
                result.ReplaceWater = fromCH > toCH;

                if (fromCH > toCH)
                {
                    // A target below the fill water's hardness cannot be reached by dilution, so
                    // the percentage stays -1 while ReplaceWater is true.
                    if (toCH < fillCH)
                    {
                        result.ReplaceWaterPercentage = -1;
                    }
                    else
                    {
                        // Replacing a fraction r with fill water leaves fromCH - r * (fromCH -
                        // fillCH), so r = 1 - (toCH - fillCH) / (fromCH - fillCH). Example: 500 to
                        // 300 with fill 100 gives 1 - 200 / 400, which is 50 percent. Here fromCH
                        // > toCH >= fillCH, so the divisor is positive.
                        result.ReplaceWaterPercentage = Math.Floor(100.0 - ((double)toCH - fillCH) / ((double)fromCH - fillCH) * 100 + 0.5);
                    }
                }
            }

            return result;
        }

        public CyaCalculationResult CalculateCya(CyaType cyaType, int fromCya, int toCya)
        {
            return CalculateCya(cyaType, fromCya, toCya, PoolVolume, PoolVolumeUnits, CalculationResultUnits);
        }

        /// <summary>
        /// Raises CYA with granular product, or for any other type with an amount given only as
        /// Volume. Lowering uses 1 - toCya / fromCya, the share to replace with water that has no
        /// CYA.
        /// </summary>
        public static CyaCalculationResult CalculateCya(CyaType cyaType, int fromCya, int toCya, double volume, Units volumeInUnit, Units toUnit)
        {
            var result = new CyaCalculationResult();
            result.Unit = toUnit;

            if (fromCya < toCya)
            {
                double productOz;
                if (cyaType == CyaType.Granular)
                {
                    productOz = (toCya - fromCya) * GetGallons(volume, volumeInUnit) / 7489.51;
                    result.Volume = LocalizeVolumeOunces(productOz * 1.042, toUnit);
                    result.Weight = LocalizeWeightOunces(productOz , toUnit);
                }
                else
                {
                    productOz = (toCya - fromCya) * GetGallons(volume,  volumeInUnit) / 2890.0;
                    result.Volume = LocalizeVolumeOunces(productOz , toUnit);
                }
            }
            else if (fromCya > toCya)
            {
                result.ReplaceWater = true;
                // Example: 60 to 40 gives Floor(100 - 66.67 + 0.5) = 33 percent.
                result.ReplaceWaterPercentage = Math.Floor(100 - (double)toCya / fromCya * 100 + 0.5);
            }

            return result;
        }

        public SaltCalculationResult CalculateSalt(int fromSalt, int toSalt)
        {
            return CalculateSalt(fromSalt, toSalt, PoolVolume, PoolVolumeUnits, CalculationResultUnits);
        }

        /// <summary>
        /// The dose goes through LocalizeWeightPounds, not LocalizeWeightOunces. Example: 2500 to
        /// 3200 in 10000 gallons gives 7000000 / 7468.64 = 937.3, which becomes 59 for non-metric.
        /// </summary>
        public static SaltCalculationResult CalculateSalt(int fromSalt, int toSalt, double volume, Units volumeInUnit, Units toUnit)
        {
            var result = new SaltCalculationResult();
            result.Unit = toUnit;

            if (fromSalt < toSalt)
            {
                double saltOz = (toSalt - fromSalt) * GetGallons(volume, volumeInUnit) / 7468.64;
                result.Weight = LocalizeWeightPounds(saltOz, toUnit);
            }
            else if (fromSalt > toSalt)
            {
                result.ReplaceWater = true;
                var percentOfWaterValue = (double)toSalt / fromSalt;
                // Same half-up rounding as the other replacement percentages, split into steps;
                // e.g. 4000 to 3000 gives 100 - 75 + 0.5 = 25.5, floored to 25.
                var reducedPercentValue = 100.0 - (percentOfWaterValue * 100) + 0.5;
                result.ReplaceWaterPercentage = Math.Floor(reducedPercentValue);
            }

            return result;
        }

        public BoratesCalculationResult CalculateBorates(BoratesType boratesType, int fromBorates, int toBorates)
        {
            return CalculateBorates(boratesType, fromBorates, toBorates, PoolVolume, PoolVolumeUnits, CalculationResultUnits);
        }

        /// <summary>
        /// Raises borates with one of three products, giving a weight, a volume and an amount of
        /// muriatic acid; lowering reports a replacement percentage as CalculateCya does.
        /// </summary>
        public static BoratesCalculationResult CalculateBorates(BoratesType boratesType, int fromBorates, int toBorates,  double volume, Units volumeInUnit, Units toUnit)
        {
            var result = new BoratesCalculationResult {Unit = toUnit};
            result.Unit = toUnit;

            // A boratesType without an entry throws KeyNotFoundException at the lookup below.
            var boratesPpmWeightOfBoratesChemicalPerGallon = new Dictionary<BoratesType, double>()
            {
                [BoratesType.Borax] = 849.271,
                [BoratesType.BoricAcid] = 1309.52,
                [BoratesType.TetraboratePentahydrate] = 1111.69
            };

            if (fromBorates < toBorates)
            {
                double weightOfBoratesChemical = ((toBorates - fromBorates) * GetGallons(volume, volumeInUnit)) / boratesPpmWeightOfBoratesChemicalPerGallon[boratesType];
                result.Weight = LocalizeWeightOunces(weightOfBoratesChemical, toUnit);

                if (boratesType == BoratesType.BoricAcid)
                {
                    result.Volume = LocalizeVolumeOunces(weightOfBoratesChemical * 1.075, toUnit);
                    // Boric acid gets 0, not the -1 default, as its acid amount.
                    result.MuriaticAcid = 0;
                }
                else if (boratesType == BoratesType.TetraboratePentahydrate)
                {
                    result.Volume = LocalizeVolumeOunces(weightOfBoratesChemical * 0.5296, toUnit);
                    result.MuriaticAcid = LocalizeVolumeOunces(weightOfBoratesChemical * 0.624, toUnit);
                }
                else
                {
                    result.Volume = LocalizeVolumeOunces(weightOfBoratesChemical * 0.9586, toUnit);
                    result.MuriaticAcid = LocalizeVolumeOunces(weightOfBoratesChemical * 0.4765, toUnit);
                }
            }
            else if (fromBorates > toBorates)
            {
                result.ReplaceWater = true;

                result.ReplaceWaterPercentage = Math.Floor(100.0 - ((double)toBorates / fromBorates) * 100 + 0.5);
            }

            return result;
        }

        /// <summary>
        /// Computes the index from pH, TA, CH, CYA, salt, borates and temperature, rounded half up
        /// to two decimals. A pH outside 6 to 9 returns -1, and an infinite or NaN result returns
        /// 0, so a returned -1 or 0 may also mean one of those cases.
        /// </summary>
        public static double CalculateCSI(double ph, int ta, int ch, int cya, double salt, double borates, int temperature, Units temperatureInUnit)
        {
            if (ph < 6.0 || ph > 9.0)
            {
                return -1.0;
            }

            int temp = temperature;

            if (temperatureInUnit != Units.Metric)
            {
                // Fahrenheit becomes whole Celsius truncated toward zero, e.g. 84 F gives 28.9 and
                // then 28.
                temp = (int)((temp - 32.0) * 5.0 / 9.0);
            }

            // TA minus the parts owed to CYA and borates, each weighted by a pH-dependent
            // fraction.
            double carbonateAlkalinity = ta - 0.38772 * cya / (1.0 + Math.Pow(10.0, 6.83 - ph)) - 4.63 * borates / (1.0 + Math.Pow(10.0, 9.11 - ph));
            // Salt not accounted for by CH; it is clamped at zero below.
            double tdsr = salt - 1.1678 * ch;

            if (tdsr < 0.0)
            {
                tdsr = 0.0;
            }

            double factorInStabilityIndex = (1.5 * ch + ta) / 50045.0 + tdsr / 58440.0;
            double logTen = Math.Log(10.0);
            // Math.Log(x) / Math.Log(10) is a base-10 log. A CH or carbonate alkalinity of zero
            // makes the log negative infinity, and a negative one makes it NaN; the check below
            // turns either into 0.
            double csi = ph - 11.677 + Math.Log(ch) / logTen + Math.Log(carbonateAlkalinity) / logTen - 2.56 * Math.Sqrt(factorInStabilityIndex) / (1.0 + 1.65 * Math.Sqrt(factorInStabilityIndex)) - 1412.5 / (temp + 273.15) + 4.7375;

            if (double.IsInfinity(csi) || double.IsNaN(csi))
            {
                return 0;
            }

            // Example: -0.347 gives Floor(-34.7 + 0.5) = -35, so the result is -0.35.
            return Math.Floor(csi * 100 + 0.5) / 100;
        }

        /// <summary>
        /// Only metric units give Metric. Everything else, unlisted values included, gives US and
        /// never Imperial.
        /// </summary>
        public static Units GetUnits(UnitOfMeasurement unitOfMeasurement)
        {
            switch (unitOfMeasurement)
            {
                case UnitOfMeasurement.Liters:
                case UnitOfMeasurement.Milliliters:
                case UnitOfMeasurement.Kilograms:
                case UnitOfMeasurement.Grams:
                    return Units.Metric;

                case UnitOfMeasurement.Gallons:
                case UnitOfMeasurement.FluidOunces:
                case UnitOfMeasurement.Pounds:
                case UnitOfMeasurement.Ounces:
                default:
                    return Units.US;
            }
        }

        /// <summary>
        /// Hours are the degrees F to add times the pounds of water over the heater's BTUs, with
        /// 8.333 pounds per gallon rather than GallonsToPounds's 8.345404. Example: 10000 gallons
        /// from 70 to 80 F at 100000 BTU gives 10 * 83330 / 100000 = 8.33 h before efficiency.
        /// Temperatures are Fahrenheit whatever volumeInUnits is. A zero heaterBtus or
        /// heaterEfficiency gives infinite or NaN hours, which TimeSpan.FromHours rejects with an
        /// exception.
        /// </summary>
        public TimeSpan CalculateTimeToHeat(int heaterBtus, double heaterEfficiency, double fromTempF, double toTempF, double volume, Units volumeInUnits)
        {
            double gallons = GetGallons(volume, volumeInUnits);

            double poundsOfWater = gallons * 8.333;
            double hours = (toTempF - fromTempF) * poundsOfWater / heaterBtus;

            // Only the efficiency's share of the BTUs heats the water. Example: 10 h at 0.8
            // efficiency gives 10 / 0.8 = 12.5 h.
            return TimeSpan.FromHours(hours / heaterEfficiency);
        }

        /// <summary>
        /// Weight and Volume start at -1, meaning no amount applies, and Unit records the toUnit
        /// the amounts were localized to.
        /// </summary>
        public abstract class BaseCalculationResult
        {
            public Units Unit { get; set; }

            public double Weight { get; set; } = -1;

            public double Volume { get; set; } = -1;
        }

        public abstract class BaseWaterCalculationResultWithReplacement : BaseCalculationResult
        {
            public bool ReplaceWater { get; set; }

            /// <summary>
            /// Stays -1 when no percentage applies, including a CH target below the fill water's
            /// hardness.
            /// </summary>
            public double ReplaceWaterPercentage { get; set; } = -1;
        }

        public class FreeChlorineCalculationResult : Calculator.BaseCalculationResult
        {
            /// <summary>
            /// True when the bleach percentage passed in was above 9.
            /// </summary>
            public bool ByTrade { get; set; }
        }

        public class PhCalculationResult : Calculator.BaseCalculationResult
        {
        }

        public class TotalAlkalinityCalculationResult : BaseCalculationResult
        {
        }

        public class CalciumHardnessCalculationResult : BaseWaterCalculationResultWithReplacement
        {
        }

        public class CyaCalculationResult : BaseWaterCalculationResultWithReplacement
        {
        }

        public class SaltCalculationResult : BaseWaterCalculationResultWithReplacement
        {
            /// <summary>
            /// Multiplies the stored Weight by 16, whatever Unit holds.
            /// </summary>
            public double WeightOz => Weight * 16.0;

            /// <summary>
            /// Scales Weight by 1000 for Metric and by 16 otherwise, without reading the Unit the
            /// weight was computed in.
            /// </summary>
            public double GetWeight(Units unit)
            {
                if (unit == Units.Metric)
                {
                    return Weight * 1000.0;
                }

                return Weight * 16.0;
            }
        }

        public class BoratesCalculationResult : BaseWaterCalculationResultWithReplacement
        {
            /// <summary>
            /// Stays -1 when no acid amount was computed; BoricAcid results set it to 0 instead.
            /// </summary>
            public double MuriaticAcid { get; set; } = -1;
        }
    }
}
