/*
 * Computes what bleach costs per unit of pure chlorine from a purchase price, container size,
 * container count and strength percentage, and formats the result for display. Every input setter
 * also raises TextPrice, because that text is derived from all of them through PricePerUnit.
 * PricePerUnit converts the size to ounces or millilitres and multiplies by the container count.
 * It hands that to the shared calculator with English or Metric units and divides the price by the
 * resulting pure chlorine amount. TextPrice turns that into a currency string with its unit.
 */
using System.Collections.Generic;
using static PoolMath.ChemicalTypes;

namespace CydeBex
{
    public class BleachPriceViewModel : BaseViewModel
    {
        /// <summary>
        /// These inputs are nullable; PricePerUnit stays null until price, size and percent are all
        /// set.
        /// </summary>
        private double? price = null;
        private double? size = null;
        /// <summary>
        /// Defaults to one container, so a single purchase needs no count entered.
        /// </summary>
        private int containers = 1;
        private double? percent = null;
        private BleachVolumeUnit selectedUnit = BleachVolumeUnit.Gallons;

        public double? Price
        {
            get => this.price;
            set
            {
                this.price = value;
                this.NotifyPropertiesChanged(nameof(this.Price), nameof(this.TextPrice));
            }
        }

        public double? Size
        {
            get => this.size;
            set
            {
                this.size = value;
                this.NotifyPropertiesChanged(nameof(this.Size), nameof(this.TextPrice));
            }
        }

        public int Containers
        {
            get => this.containers;
            set
            {
                this.containers = value;
                this.NotifyPropertiesChanged(nameof(this.Containers), nameof(this.TextPrice));
            }
        }

        public double? Percent
        {
            get => this.percent;
            set
            {
                this.percent = value;
                this.NotifyPropertiesChanged(nameof(this.Percent), nameof(this.TextPrice));
            }
        }

        public BleachVolumeUnit SelectedUnit
        {
            get => this.selectedUnit;
            set
            {
                this.selectedUnit = value;
                this.NotifyPropertiesChanged(nameof(this.SelectedUnit), nameof(this.TextPrice));
            }
        }

        public enum BleachVolumeUnit
        {
            Ounces,
            Gallons,
            Milliliters,
            Liters
        }

        public double? PricePerUnit
        {
            get
            {
                if (!this.Size.HasValue || !this.Percent.HasValue || !this.Price.HasValue)
                {
                    return null;
                }

                double size = this.Size.Value;
                // Gallons become fluid ounces (1 gal → 128 oz) and litres become millilitres (2 L
                // → 2000 mL), so only ounces or millilitres reach the calculator.
                if (this.SelectedUnit == BleachVolumeUnit.Gallons)
                {
                    size *= 128;
                }

                if (this.SelectedUnit == BleachVolumeUnit.Liters)
                {
                    size *= 1000;
                }

                // The unit system tells the calculator whether the size is in ounces or in
                // millilitres.
                PoolMath.Units unit = PoolMath.Units.Metric;
                if (this.SelectedUnit == BleachVolumeUnit.Gallons || this.SelectedUnit == BleachVolumeUnit.Ounces)
                {
                    unit = PoolMath.Units.English;
                }

                // Example: 1 gal bought as 3 containers gives 1 × 128 × 3 = 384 oz, passed with
                // English units.
                size *= this.Containers;
                var pureChlorineMl = PoolMath.Calculator.StandardizeChlorine(size, this.Percent.Value, unit);
                // A zero size or zero percent makes pureChlorineMl zero and the result infinite rather than
                // null.
                var res = this.Price.Value / pureChlorineMl;

                if (this.SelectedUnit == BleachVolumeUnit.Ounces || this.SelectedUnit == BleachVolumeUnit.Gallons)
                {
                    // Price per mL of pure chlorine times 29.5735, the millilitres in a US fluid
                    // ounce, gives price per ounce for the English units.
                    return res * 29.5735;
                }

                return res;
            }
        }

        public string TextPrice
        {
            get
            {
                if (this.PricePerUnit == null)
                {
                    return "";
                }

                // The label follows the selected unit's system: oz for ounces and gallons, mL for
                // millilitres and litres.
                var unit = (this.SelectedUnit == BleachVolumeUnit.Gallons || this.SelectedUnit == BleachVolumeUnit.Ounces) ? "oz" : "mL";
                // C3 is the current culture's currency format with three decimals, so 0.01234
                // shows as 0.012 in the local currency, followed by " / oz" or " / mL".
                return this.PricePerUnit.Value.ToString("C3") + " / " + unit;
            }
        }

        /// <summary>
        /// Builds a new list on each read, pairing each picker label with its enum value and unit
        /// system.
        /// </summary>
        public List<EnumItem<BleachVolumeUnit>> BleachVolumeUnits
        {
            get
            {
                return new List<EnumItem<BleachVolumeUnit>>()
                {
                    new EnumItem<BleachVolumeUnit>()
                    {
                        Name = "oz",
                        Unit = PoolMath.Units.English,
                        Value = BleachVolumeUnit.Ounces,
                    },
                    new EnumItem<BleachVolumeUnit>()
                    {
                        Name = "gal",
                        Unit = PoolMath.Units.English,
                        Value = BleachVolumeUnit.Gallons,
                    },
                    new EnumItem<BleachVolumeUnit>()
                    {
                        Name = "mL",
                        Unit = PoolMath.Units.Metric,
                        Value = BleachVolumeUnit.Milliliters,
                    },
                    new EnumItem<BleachVolumeUnit>()
                    {
                        Name = "L",
                        Unit = PoolMath.Units.Metric,
                        Value = BleachVolumeUnit.Liters,
                    }
                };
            }
        }
    }
}
