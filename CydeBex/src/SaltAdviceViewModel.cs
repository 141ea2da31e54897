/*
 * Advice screen model for a pool's salt level. CalculateSalt turns the current reading, the pool's
 * salt target, volume and units into two kinds of advice: a share of water to replace and a weight
 * of salt to add. TargetLevel reads and writes the pool's SaltTarget and flags PoolWasChanged on
 * real changes. LoadLastTestLogValues, run by the constructor, fills the last-reading and range
 * strings. GetChemicalLog records the suggested amount as sodium chloride.
 */
using System;
using System.Collections.Generic;
using Humanizer;
using Xamarin.Forms;
using PoolMath;
using PoolMath.Data;

namespace CydeBex
{
	public sealed class SaltAdviceViewModel : BaseAdviceViewModel
	{
		#region Constructors

		public SaltAdviceViewModel(double? lastValue, DateTime? lastTime) : base(lastValue, lastTime)
		{
			CurrentValue = lastValue ?? 0;

			LoadLastTestLogValues();
		}

		#endregion Constructors

		#region Private Properties

		private PoolMath.Calculator.SaltCalculationResult Calculate()
		{
			// The reading and target are truncated to whole numbers; e.g. a target of 3200.6
			// becomes 3200, and a missing reading becomes 0.
			return PoolMath.Calculator.CalculateSalt((int)CurrentValue.GetValueOrDefault(), (int)Target(), PoolVolume, PoolVolumeUnit.Value, Pool.Units);
		}

		#endregion Private Properties

		#region AdviceViewModel Properties

		public FormattedString Volume
		{
			get
			{
				var result = Calculate();

				// This advice is the percentage of the pool's water to replace to reach the
				// target.
				var volumeText = PoolMath.Calculator.FormatPercentVolume(result.ReplaceWaterPercentage);

				return FormatAdvice
				(
					"Replace",
					volumeText,
					"of your pool's water to reach target."
				);
			}
		}

		public FormattedString Weight
		{
			get
			{
				var result = Calculate();

				// The first line uses GetWeight for the pool's units, while the bag count is
				// computed from the raw Weight.
				return FormatAdvice
				(
					new Tuple<string, string, string>("Add",
						PoolMath.FriendlyUnits.FriendlyWeight(result.GetWeight(Pool.Units), Pool.Units, "0.0"),
						"of salt" + Environment.NewLine),

					new Tuple<string, string, string>("or",
						PoolMath.FriendlyUnits.FriendlySaltBags(result.Weight, Pool.Units),
						"of salt" + Environment.NewLine),

					new Tuple<string, string, string>("by weight to reach your target.", null, null)
				);
			}
		}

		public override Func<double> Target
		{
			get { return () => TargetLevel ?? 0; }
		}

		public double? TargetLevel
		{
			// Reads as 0, not null, when there is no pool or no target.
			get { return Pool?.SaltTarget ?? 0; }
			set
			{
				// A null value is ignored, so the target can't be cleared here; notifications are
				// still raised.
				if (value != null && Pool != null)
				{
					if (!Pool.SaltTarget.IsNearlyEqual(value))
					{
						PoolWasChanged = true;
					}
					Pool.SaltTarget = value;
				}

				NotifyAllPropertiesChanged();
			}
		}

		protected override string[] AllPropertiesToNotify
		{
			get
			{
				return new string[]
				{
					"Pool",
					"Raise",
					"Lower",
					"NoChange",
					"Volume",
					"Weight",
					"RecommendedText"
				};
			}
		}

		public void LoadLastTestLogValues()
		{
			if (Pool == null)
				return;

			if (Pool.Overview?.Salt != null && Pool.Overview.LastSalt != null)
				LastSalt = $"{Pool.Overview.Salt.Value:0}{" • "}{Pool.Overview.LastSalt.Value.Humanize()}";

			// Both bounds are needed; otherwise a fixed notice replaces the range.
			if (Pool.SaltMin != null && Pool.SaltMax != null)
				RecommendedText = $"{Pool.SaltMin?.ToString() ?? "?"}{" ↔ "}{Pool.SaltMax?.ToString() ?? "?"}";
			else
				RecommendedText = "Min/Max not configured";
		}

		public string LastSalt
		{
			get;
			set;
		}

		public string RecommendedText
		{
			get;
			set;
		}

		protected override ChemicalLog GetChemicalLog()
		{
			var result = Calculate();

			// US results are recorded in pounds, all others in kilograms.
			return new ChemicalLog
			{
				LogTimestamp = DateTime.UtcNow,
				PoolId = Pool.Id,
				Amount = result.Weight,
				Unit = result.Unit == PoolMath.Units.US ? PoolMath.UnitOfMeasurement.Pounds : PoolMath.UnitOfMeasurement.Kilograms,
				Chemical = ChemicalAdditionType.SodiumChloride
			};
		}

		#endregion AdviceViewModel Properties
	}
}
