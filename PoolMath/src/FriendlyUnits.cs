/*
 * Turns chemical amounts into readable text. The weight and volume formatters take ounces for US
 * and Imperial units and grams or milliliters for Metric. They round large amounts to coarser
 * steps, then split the value into pounds and ounces, or into gallons down to teaspoons. The
 * bleach, borax and salt helpers add counts of jugs, boxes or bags. FriendlyCSI maps a saturation
 * index to a description, and FriendlyEFF picks a formatter by unit system.
 */
using System;

namespace PoolMath
{
    public static class FriendlyUnits
    {
        /// <summary>
        /// Box size in ounces, used by FriendlyBorax.
        /// </summary>
        private const double BORAX_BOX_OZ = 65;

        public static string FriendlyWeight(this double oz, Units units, string format = "0.0")
        {
            string result;

            if (units == Units.Metric)
            {
                if (oz <= 0) return "None";
                // Rounds to the nearest 1000 g above 10 kg, the nearest 100 g above 1 kg and the
                // nearest 10 g above 100 g. So 1234 becomes 1200, shown as 1.2 kg with the default
                // format.
                if (oz > 10000)
                    oz = Math.Floor((oz + 500) / 1000) * 1000;
                else if (oz > 1000)
                    oz = Math.Floor((oz + 50) / 100) * 100;
                else if (oz > 100)
                    oz = Math.Floor((oz + 5) / 10) * 10;

                double kg = oz / 1000;
                return kg.ToString(format) + " kg";
            }

            result = string.Empty;

            // Negative amounts are returned unrounded in ounces, and zero becomes None.
            if (oz < 0)
                return oz.ToString() + " oz";
            else if (oz <= 0)
                return "None";

            if (oz >= 16)
            {
                // Above 10 lb the value is rounded to whole pounds, leaving no ounce part: 170 oz
                // becomes 176 oz, written as 11 lbs.
                if (oz > 160)
                    oz = Math.Floor((oz + 8) / 16) * 16;
                result += Math.Floor(oz / 16).ToString() + " lb";

                if (oz >= 32)
                    result += "s";

                // Keeps only the ounce remainder, so 20 oz is written as 1 lb, 4.0 oz.
                oz -= Math.Floor(oz / 16) * 16;

                if (oz > 0)
                    result += ", ";
            }
            else
                result = "";
            if (oz > 0)
                result += oz.ToString(format) + " oz";

            return result;
        }

        public static string FriendlyVolume(this double oz, Units units)
        {
            double ozpg;
            double min;
            string result;

            if (units == Units.Metric)
            {
                if (oz <= 0) return "None";
                // Milliliters get the same rounding steps and are printed as liters with default
                // formatting, so 1500 becomes 1.5 liters.
                if (oz > 10000)
                    oz = Math.Floor((oz + 500) / 1000) * 1000;
                else if (oz > 1000)
                    oz = Math.Floor((oz + 50) / 100) * 100;
                else if (oz > 100)
                    oz = Math.Floor((oz + 5) / 10) * 10;

                var liters = oz / 1000;
                return liters.ToString() + " liters";
            }

            if (oz < 0)
                return oz.ToString() + " oz";
            else if (oz <= 0)
                return "None";

            result = string.Empty;

            // An Imperial gallon is 160 fluid ounces and a US gallon is 128. min is 1/1536 of a
            // gallon, and twice min is the teaspoon size used at the end.
            if (units == Units.Imperial)
            {
                ozpg = 160;
                min = 160d / 1536d;
            }
            else
            {
                ozpg = 128;
                min = 128d / 1536d;
            }

            // Above 10 gallons the amount rounds to whole gallons, above 2.5 gallons to quarts,
            // and above 10/16 gallon to cups. For example, US 300 oz rounds to 304 oz and is
            // written as 2 gallons, 1 quart, 2 cups.
            if (oz > 10 * ozpg)
                oz = Math.Floor((oz + ozpg / 2) / ozpg) * ozpg;
            else if (oz > 10 * ozpg / 4)
                oz = Math.Floor((oz + ozpg / 8) / (ozpg / 4)) * (ozpg / 4);
            else if (oz > 10 * ozpg / 16)
                oz = Math.Floor((oz + ozpg / 32) / (ozpg / 16)) * (ozpg / 16);

            if (oz >= ozpg)
            {
                result = Math.Floor(oz / ozpg).ToString() + " gallon";

                if (oz >= 2 * ozpg)
                    result += "s";

                oz -= Math.Floor(oz / ozpg) * ozpg;

                if (oz > 0)
                    result += ", ";
            }
            else
                result = string.Empty;

            // Each stage divides the unit by four, so the remainder after gallons splits into
            // quarts and then into cups.
            ozpg = ozpg / 4;

            if (oz >= ozpg)
            {
                result += Math.Floor(oz / ozpg).ToString() + " quart";

                if (oz >= 2 * ozpg)
                    result += "s";

                oz -= Math.Floor(oz / ozpg) * ozpg;

                if (oz > 0)
                    result += ", ";
            }

            ozpg = ozpg / 4;

            if (oz >= ozpg)
            {
                result += Math.Floor(oz / ozpg).ToString() + " cup";

                if (oz >= 2 * ozpg)
                    result += "s";

                oz -= Math.Floor(oz / ozpg) * ozpg;

                if (oz > 0)
                    result += ", ";
            }

            // Values within min below a whole ounce are rounded up, so US 0.95 oz becomes 1 oz,
            // and the slightly negative remainder is clamped to zero.
            if (oz >= (1 - min))
            {
                result += Math.Floor(oz + min).ToString() + " oz";

                oz -= Math.Floor(oz + min);

                if (oz < 0) oz = 0;
                if (oz >= min) result += ", ";
            }

            // Adding min before dividing by the teaspoon size rounds to the nearest teaspoon, and
            // a remainder below min is dropped.
            if (oz >= min)
                result += Math.Floor((oz + min) / (min * 2)).ToString() + " tsp";

            return result;
        }

        /// <summary>
        /// The enum's numeric value is the jug capacity: ounces for US and Imperial, milliliters
        /// for Metric (shown divided by 1000 as liters). Less than one jug gives an empty string.
        /// </summary>
        public static string FriendlyBleach(double oz, BleachJugSize jugSize, Units units)
        {
            int jugSizeOz = (int)jugSize;

            string jugs = string.Empty;

            if (units == Units.Metric)
            {
                if (oz >= jugSizeOz)
                {
                    // Above ten jugs the count is rounded to whole jugs, otherwise to one decimal.
                    // For example, 300 oz with a 128 oz jug gives 2.3 jugs.
                    if (oz > jugSizeOz * 10)
                        jugs += Math.Floor((oz + jugSizeOz / 2d) / jugSizeOz).ToString() + " (" + (jugSizeOz / 1000d).ToString() + " liter)" + " jugs";
                    else
                        jugs += (Math.Floor((oz / jugSizeOz * 10.0) + 0.5) / 10).ToString() + " (" + (jugSizeOz / 1000d).ToString() + " liter)" + " jugs";
                }
            }
            else
            {
                if (oz >= jugSizeOz)
                {
                    if (oz > jugSizeOz * 10)
                        jugs += Math.Floor((oz + jugSizeOz / 2d) / jugSizeOz).ToString() + " (" + jugSizeOz.ToString() + " oz) jugs";
                    else
                        jugs += (Math.Floor((oz / jugSizeOz * 10.0) + 0.5) / 10).ToString() + " (" + jugSizeOz.ToString() + " oz) jugs";
                }
            }

            return jugs;
        }

        public static string FriendlyBorax(double oz, Units units)
        {
            var weight = FriendlyWeight(oz, units, "0.0");

            // Metric amounts are grams, so they are converted to ounces before comparing with the
            // box size. Only one box or more adds the box count.
            if (units == Units.Metric)
                oz = oz / 28.3495;

            if (oz >= BORAX_BOX_OZ)
                weight = weight + " or " + (Math.Floor((oz / BORAX_BOX_OZ * 10.0) + 0.5) / 10).ToString() + " (" + BORAX_BOX_OZ.ToString("0") + " oz) boxes";

            return weight;
        }

        public static string FriendlySaltBags(double pounds, Units units)
        {
            // Fractions are truncated first, so 39.9 is treated as 39.
            int lb = (int)pounds;
            string bags = string.Empty;
            if (units == Units.Metric)
            {
                if (lb < 0)
                    bags = lb.ToString() + " kg(s)";
                else if (lb == 0)
                    bags = "None";
                else
                {
                    if (lb >= 25)
                    {
                        // Above ten bags the count is rounded to whole bags and no remainder is
                        // shown: 270 kg becomes 275 kg, written as 11 bags.
                        if (lb > 250)
                            lb = (int)Math.Floor((lb + 12.5) / 25) * 25;
                        bags = Math.Floor(lb / 25.0).ToString() + " (25 kg) bag";

                        if (lb >= (25 * 2))
                            bags = bags + "s";

                        lb = lb - ((int)Math.Floor(lb / 25.0) * 25);

                        if (lb > 0)
                            bags = bags + " and ";
                    }
                    else
                        bags = string.Empty;

                    if (lb > 0)
                        bags = bags + lb.ToString() + " kg(s)";
                }
            }
            else
            {
                if (lb < 0)
                    bags = lb.ToString() + " lb(s)";
                else if (lb == 0)
                    bags = "None";
                else
                {
                    if (lb >= 40)
                    {
                        // The same rule holds for 40 lb bags: 95 lb gives 2 (40 lb) bags and 15
                        // lb(s), and 430 lb rounds to 440 lb, written as 11 bags.
                        if (lb > 400)
                            lb = (int)Math.Floor((lb + (40.0 / 2)) / 40) * 40;
                        bags = Math.Floor(lb / 40.0).ToString() + " (40 lb) bag";

                        if (lb >= (40 * 2))
                            bags = bags + "s";

                        lb = lb - ((int)Math.Floor(lb / 40.0) * 40);

                        if (lb > 0)
                            bags = bags + " and ";
                    }
                    else
                        bags = string.Empty;
                    if (lb > 0)
                        bags = bags + lb.ToString() + " lb(s)";
                }
            }

            return bags;
        }

        public static string FriendlyCSI(double csi)
        {
            // The bands are symmetric around zero, with Balanced from above -0.30 up to below
            // 0.30. Only NaN reaches the final else, since every comparison with NaN is false.
            if (csi <= -0.60)
                return "Corrosion of plaster likely";
            else if (csi <= -0.30)
                return "Potential to become corrosive to plaster";
            else if (csi < 0.30)
                return "Balanced";
            else if (csi < 0.60)
                return "Potential to become scaling";
            else if (csi >= 0.60)
                return "Scaling likely";
            else
                return "Invald Inputs";
        }

        /// <summary>
        /// Metric goes to the weight formatter, Imperial to the salt-bag formatter, and any other
        /// unit system to the volume formatter.
        /// </summary>
        public static string FriendlyEFF(double oz, Units units)
        {
            if (units == Units.Metric)
                return FriendlyWeight(oz, units);
            else if (units == Units.Imperial)
                return FriendlySaltBags(oz, units);
            else
                return FriendlyVolume(oz, units);
        }
    }
}
