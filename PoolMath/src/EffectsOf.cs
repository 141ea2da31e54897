/*
 * Estimates how one dose of a pool chemical changes the water readings. Calculate converts the
 * pool volume to US gallons and the dose to ounces. For the chosen chemical it multiplies the
 * ounces-per-gallon ratio by fixed per-chemical factors and records each change in an EffectsList
 * as a raise or a lower. Most amounts are rounded by Format, while pH changes are rounded to
 * hundredths. The nested Effect types carry the level type, direction and amount, and the pump and
 * SWG variants supply their own display text.
 */
using System;
using System.Collections.Generic;

namespace PoolMath
{
	public static class EffectsOf
	{
        /// <summary>
        /// Rounds half up to one decimal below 9.95 and to a whole number from there on, so 3.46
        /// gives 3.5, 9.94 gives 9.9 and 12.4 gives 12. At 9.95 one-decimal rounding would already
        /// reach 10.
        /// </summary>
        public static double Format(double value)
        {
            if (value < 9.95)
                return Math.Floor(value * 10.0 + 0.5) / 10.0;
            else
                return Math.Floor(value + 0.5);
        }

        /// <summary>
        /// bleachPercent matters only for Bleach. Its default of -1 is at or below every threshold,
        /// so all four bleach factors apply.
        /// </summary>
        public static EffectsList Calculate(long poolVolume, Units poolUnits, ChemicalAdditionType addition, UnitOfMeasurement unitOfMeasurement, double value, double bleachPercent = -1.0)
        {
            double poolVolumeInUS;
            poolVolumeInUS = Calculator.ConvertVolume(poolVolume, poolUnits, Units.US);
            EffectsList result = new EffectsList();
            ChemicalTypes.GetChemicalAdditionType(addition);
            // Liquid units become fluid ounces and mass units become weight ounces. Any unit not
            // listed in the switch leaves the value unchanged, so it is taken as ounces already.
            double amount = value;
            switch (unitOfMeasurement)
            {
                case UnitOfMeasurement.Gallons:
                    amount = Calculator.GallonsToFluidOz(amount);
                    break;
                case UnitOfMeasurement.Grams:
                    amount = Calculator.GramsToOz(amount);
                    break;
                case UnitOfMeasurement.Kilograms:
                    amount = Calculator.GramsToOz(Calculator.KilogramsToGrams(amount));
                    break;
                case UnitOfMeasurement.Liters:
                    amount = Calculator.MillilitersToFluidOz(Calculator.LitersToMilliliters(amount));
                    break;
                case UnitOfMeasurement.Milliliters:
                    amount = Calculator.MillilitersToFluidOz(amount);
                    break;
                case UnitOfMeasurement.Pounds:
                    amount = Calculator.PoundsToOz(amount);
                    break;
            }

            double oz = amount;
            // Every case divides ounces by US gallons, so doubling the pool halves each effect. A
            // zero volume gives infinite or NaN amounts.
            switch (addition)
            {
                case ChemicalAdditionType.Bleach:
                    // These tests are cumulative, not exclusive: each one that passes multiplies
                    // again. So 5 percent gets all four factors, 8 percent gets the last two
                    // (0.84867552 and 0.8), and anything above 10 percent keeps its ounces
                    // unchanged.
                    if (bleachPercent <= 5.25)
                    {
                        oz *= (525.0 / 600.0);
                    }
                    if (bleachPercent <= 6)
                    {
                        oz *= (600.0 / 825.0);
                    }
                    if (bleachPercent <= 8.25)
                    {
                        oz *= 0.84867552;
                    }

                    if (bleachPercent <= 10)
                    {
                        oz *= (100.0 / 125.0);
                    }
                    // FreeChlorine and Salt both come from the same strength-adjusted ounces.
                    result.Raise(ChemicalLevelType.FreeChlorine, EffectsOf.Format(oz / poolVolumeInUS * 976.562));
                    result.Raise(ChemicalLevelType.Salt, EffectsOf.Format(oz / poolVolumeInUS * 1607));
                    break;
                case ChemicalAdditionType.Trichlor:
                    result.Raise(ChemicalLevelType.FreeChlorine, Format(oz / poolVolumeInUS * 6854.95));
                    result.Raise(ChemicalLevelType.Cya, Format(oz / poolVolumeInUS * 4159.41));
                    // pH is rounded half up to two decimals instead of going through Format, so a
                    // computed 0.236 is stored as 0.24. Every pH effect below uses this same
                    // rounding.
                    result.Lower(ChemicalLevelType.Ph, Math.Floor(oz / poolVolumeInUS * 367.00 * 100.0 + 0.5) / 100);
                    result.Raise(ChemicalLevelType.Salt, Format(oz / poolVolumeInUS * 5600.00));
                    break;
                case ChemicalAdditionType.Dichlor:
                    result.Raise(ChemicalLevelType.FreeChlorine, Format(oz / poolVolumeInUS * 4149.03));
                    result.Raise(ChemicalLevelType.Cya, Format(oz / poolVolumeInUS * 3776.46));
                    result.Lower(ChemicalLevelType.Ph, Math.Floor(oz / poolVolumeInUS * 158.00 * 100.0 + 0.5) / 100.0);
                    result.Raise(ChemicalLevelType.Salt, Format(oz / poolVolumeInUS * 3384.00));
                    break;
                case ChemicalAdditionType.CalHypo48:
                case ChemicalAdditionType.CalHypo53:
                case ChemicalAdditionType.CalHypo65:
                case ChemicalAdditionType.CalHypo73:
                    // The weaker grades are scaled by chained ratios down to the 73 percent
                    // grade's basis: 48 percent ends at 48/73 of its ounces, 53 at 53/73 and 65 at
                    // 65/73, while 73 is not scaled.
                    if (addition == ChemicalAdditionType.CalHypo48)
                    {
                        oz = oz * (48.0 / 53.0);
                        oz = oz * (53.0 / 65.0);
                        oz = oz * (65.0 / 73.0);
                    }
                    else if (addition == ChemicalAdditionType.CalHypo53)
                    {
                        oz = oz * (53.0 / 65.0);
                        oz = oz * (65.0 / 73.0);
                    }
                    else if (addition == ChemicalAdditionType.CalHypo65)
                    {
                        oz = oz * (65.0 / 73.0);
                    }
                    result.Raise(ChemicalLevelType.FreeChlorine, Format(oz / poolVolumeInUS * 5422.41));
                    result.Raise(ChemicalLevelType.CalciumHardness, Format(oz / poolVolumeInUS * 3827.09));
                    result.Raise(ChemicalLevelType.Salt, Format(oz / poolVolumeInUS * 5500.00));
                    break;
                case ChemicalAdditionType.LithiumHypo:
                    result.Raise(ChemicalLevelType.FreeChlorine, Format(oz / poolVolumeInUS * 2637.50));
                    result.Raise(ChemicalLevelType.Salt, Format(oz / poolVolumeInUS * 4170.00));
                    break;
                case ChemicalAdditionType.ChlorineGas:
                    result.Raise(ChemicalLevelType.FreeChlorine, Format(oz / poolVolumeInUS * 7489.40));
                    result.Lower(ChemicalLevelType.Ph, Math.Floor(oz / poolVolumeInUS * 625 * 100.0 + 0.5) / 100.0);
                    result.Raise(ChemicalLevelType.Salt, Format(oz / poolVolumeInUS * 6140.00));
                    break;
                case ChemicalAdditionType.Baume15:
                case ChemicalAdditionType.Baume31:
                case ChemicalAdditionType.MuriaticAcid14:
                case ChemicalAdditionType.MuriaticAcid31:
                    // The 14 percent and Baume 15 grades count as half as strong as the 31 percent
                    // grades, so 32 oz of 14 percent acid has the effect of 16 oz of 31 percent.
                    if (addition == ChemicalAdditionType.MuriaticAcid14 || addition == ChemicalAdditionType.Baume15)
                        oz /= 2.0;
                    result.Lower(ChemicalLevelType.Ph, Math.Floor(oz / poolVolumeInUS * 240.15 * 100.0 + 0.5) / 100);
                    result.Lower(ChemicalLevelType.TotalAlkalinity, Format(oz / poolVolumeInUS * 3911.47));
                    break;
                case ChemicalAdditionType.DryAcid:
                    result.Lower(ChemicalLevelType.Ph, Math.Floor(oz / poolVolumeInUS * 167.90 * 100.0 + 0.5) / 100);
                    result.Lower(ChemicalLevelType.TotalAlkalinity, Format(oz / poolVolumeInUS * 2909.47));
                    break;
                case ChemicalAdditionType.SodaAsh:
                    result.Raise(ChemicalLevelType.Ph, Math.Floor(oz / poolVolumeInUS * 217.1 * 100.0 + 0.5) / 100);
                    result.Raise(ChemicalLevelType.TotalAlkalinity, Format(oz / poolVolumeInUS * 7072.46));
                    break;
                case ChemicalAdditionType.Borax:
                    result.Raise(ChemicalLevelType.Ph, Math.Floor(oz / poolVolumeInUS * 109.1 * 100.0 + 0.5) / 100);
                    result.Raise(ChemicalLevelType.Borates, Format(oz / poolVolumeInUS * 849.271));
                    result.Raise(ChemicalLevelType.TotalAlkalinity, Format(oz / poolVolumeInUS * 1949.93));
                    break;
                case ChemicalAdditionType.TetraboratePentahydrate:
                    result.Raise(ChemicalLevelType.Ph, Math.Floor(oz / poolVolumeInUS * 166.8 * 100.0 + 0.5) / 100);
                    result.Raise(ChemicalLevelType.Borates, Format(oz / poolVolumeInUS * 1111.69));
                    result.Raise(ChemicalLevelType.TotalAlkalinity, Format(oz / poolVolumeInUS * 2548.89));
                    break;
                case ChemicalAdditionType.BoricAcid:
                    result.Raise(ChemicalLevelType.Borates, Format(oz / poolVolumeInUS * 1309.52));
                    result.Lower(ChemicalLevelType.Ph, Math.Floor(oz / poolVolumeInUS * 7.559 * 100.0 + 0.5) / 100);
                    break;
                case ChemicalAdditionType.BakingSoda:
                    result.Raise(ChemicalLevelType.TotalAlkalinity, Format(oz / poolVolumeInUS * 4461.56));
                    result.Raise(ChemicalLevelType.Ph, Math.Floor(oz / poolVolumeInUS * 9.091 * 100.0 + 0.5) / 100);
                    break;
                case ChemicalAdditionType.CalciumChloride:
                    result.Raise(ChemicalLevelType.CalciumHardness, Format(oz / poolVolumeInUS * 6754.11));
                    break;
                case ChemicalAdditionType.CalciumChlorideDihydrate:
                    result.Raise(ChemicalLevelType.CalciumHardness, Format(oz / poolVolumeInUS * 5098.82));
                    break;
                case ChemicalAdditionType.DryStabilizer:
                    result.Raise(ChemicalLevelType.Cya, Format(oz / poolVolumeInUS * 7489.51));
                    result.Lower(ChemicalLevelType.Ph, Math.Floor(oz / poolVolumeInUS * 138.8 * 100.0 + 0.5) / 100);
                    break;
                case ChemicalAdditionType.LiquidStabilizer:
                    result.Raise(ChemicalLevelType.Cya, Format(oz / poolVolumeInUS * 2890.00));
                    break;
                case ChemicalAdditionType.Salt:
                    result.Raise(ChemicalLevelType.Salt, Format(oz / poolVolumeInUS * 7468.64));
                    break;
            }
            // A chemical type with no case returns an empty list.
            return result;
        }

        /// <summary>
        /// Raise and Lower return the same list so calls can be chained. The private three-argument
        /// Add is a separate overload of List.Add(Effect), which it calls to store the item, with
        /// Type resolved through ChemicalTypes.
        /// </summary>
        public class EffectsList : List<Effect>
		{
			public EffectsList Raise(ChemicalLevelType type, double amount)
			{
				return Add(type, amount, true);
			}

			public EffectsList Lower(ChemicalLevelType type, double amount)
			{
				return Add(type, amount, false);
			}

          private EffectsList Add(ChemicalLevelType type, double amount, bool raise)
			{
				Add(new Effect() { Raise = raise, Amount = amount, Type = ChemicalTypes.GetChemicalLevelType(type) });
				return this;
			}
		}

		/// <summary>
		/// Holds the same values as an EffectsList.Raise entry, for building a single effect
		/// outside a list.
		/// </summary>
		public class RaiseEffect : Effect
		{
			public RaiseEffect(ChemicalLevelType levelType, double amount)
			{
				this.Raise = true;
				this.Type = ChemicalTypes.GetChemicalLevelType(levelType);
				this.Amount = amount;
			}
		}

		public class LowerEffect : Effect
		{
			public LowerEffect(ChemicalLevelType levelType, double amount)
			{
				this.Raise = false;
				this.Type = ChemicalTypes.GetChemicalLevelType(levelType);
				this.Amount = amount;
			}
		}

		/// <summary>
		/// Uses the None level type and supplies its own text. The amount goes through
		/// Calculator.RoundToNearest with 0.25 and 0.5, and is shown with at most two decimals, so
		/// 2.0 displays as 2 and 1.5 as 1.5.
		/// </summary>
		public class PumpRunTimeEffect : Effect
		{
			public PumpRunTimeEffect(double amount)
			{
				this.Raise = false;
				this.Type = ChemicalTypes.GetChemicalLevelType(ChemicalLevelType.None);
				this.Amount = Calculator.RoundToNearest(amount, 0.25, 0.5);
			}

			public override string CustomFormattedValue { get { return Amount.ToString("0.##"); } }
			public override string CustomFormattedDesc { get { return "hours Pump Run Time"; } }
			public override bool HasCustomFormattedValue { get { return true; } }
		}

		/// <summary>
		/// Works like the pump effect, but the amount goes through RoundToNearest with 1 and 0.5
		/// and is shown with no decimals, followed by the percent text.
		/// </summary>
		public class SWGCellPercentEffect : Effect
		{
			public SWGCellPercentEffect(double amount)
			{
				this.Raise = false;
				this.Type = ChemicalTypes.GetChemicalLevelType(ChemicalLevelType.None);
				this.Amount = Calculator.RoundToNearest(amount, 1, 0.5);
			}

			public override string CustomFormattedValue { get { return Amount.ToString("0"); } }
			public override string CustomFormattedDesc { get { return "% SWG Cell"; } }
			public override bool HasCustomFormattedValue { get { return true; } }
		}

		/// <summary>
		/// HasCustomFormattedValue is false and both custom strings are null unless a subclass
		/// overrides them, so the strings are meaningful only where the flag is true.
		/// </summary>
		public class Effect
		{
			/// <summary>
			/// True for an increase and false for a decrease; Amount carries only the size of the
			/// change.
			/// </summary>
			public bool Raise { get; set; }

			public ChemicalTypes.EnumItem<ChemicalLevelType> Type { get; set; }

			public double Amount { get; set; }

			public virtual bool HasCustomFormattedValue { get { return false; } }
			public virtual string CustomFormattedDesc { get { return null; } }
			public virtual string CustomFormattedValue { get { return null; } }
		}
	}
}
