/*
 * Works out how much baking soda to add to move a pool's total alkalinity from the current reading
 * to the pool's stored target. Calculate passes the reading, target, pool volume and units to the
 * shared calculator. Volume, Weight and GetChemicalLog each call it afresh, so their results
 * follow the latest inputs. Setting TargetLevel writes through to the pool and raises every name
 * in AllPropertiesToNotify, so the advice text and range warnings refresh together.
 * LoadLastTestLogValues runs once from the constructor and fills the display strings from the
 * pool's overview and suggested values.
 */
using System;
using Humanizer;
using Xamarin.Forms;
using PoolMath;
using PoolMath.Data;

namespace CydeBex
{
	public sealed class TaAdviceViewModel : BaseAdviceViewModel
	{
		#region Constructors

		public TaAdviceViewModel(double? lastValue, DateTime? lastTime) : base(lastValue, lastTime)
		{
			CurrentValue = lastValue ?? 0;

			// The display strings are filled only here; later changes to the pool's overview show
			// up only if this method is called again.
			LoadLastTestLogValues();
		}

		#endregion Constructors

		#region Private Properties

		/// <summary>
		/// Both values are truncated to whole numbers before the calculation, so a target of 85.7
		/// is passed as 85.
		/// </summary>
		private PoolMath.Calculator.TotalAlkalinityCalculationResult Calculate()
		{
			// CurrentValue.Value throws if the current reading is null; the constructor sets it to
			// 0 when no last value exists.
			return PoolMath.Calculator.CalculateTotalAlkalinity((int)CurrentValue.Value, (int)Target(), PoolVolume, PoolVolumeUnit.Value, Pool.Units);
		}

		#endregion Private Properties

		#region AdviceViewModel Properties

		public FormattedString Volume
		{
			get
			{
				var result = Calculate();

				return FormatAdvice
				(
					new Tuple<string, string, string>("Add",
						PoolMath.Calculator.FormatVolume(result.Volume, Pool.Units),
						Environment.NewLine),

					new Tuple<string, string, string>("or",
						PoolMath.FriendlyUnits.FriendlyVolume(result.Volume, Pool.Units),
						Environment.NewLine),

					new Tuple<string, string, string>("by volume of baking soda to reach your target.", null, null)
				);
			}
		}

		public FormattedString Weight
		{
			get
			{
				var result = Calculate();

				return FormatAdvice
				(
					new Tuple<string, string, string>("Add",
						PoolMath.Calculator.FormatWeight(result.Weight, Pool.Units),
						Environment.NewLine),

					new Tuple<string, string, string>("or",
						PoolMath.FriendlyUnits.FriendlyWeight(result.Weight, Pool.Units, "0.0"),
						Environment.NewLine),

					new Tuple<string, string, string>("by weight of baking soda to reach your target.", null, null)
				);
			}
		}

		/// <summary>
		/// The lambda reads TargetLevel on each call, so calculations pick up a changed target
		/// without the delegate being replaced.
		/// </summary>
		public override Func<double> Target
		{
			get { return () => TargetLevel ?? 0; }
		}

		public double? TargetLevel
		{
			// Defaults to 0 when no pool or target exists, so the null checks in the range
			// properties only trigger for a missing pool.
			get { return Pool?.TotalAlkalinityTarget ?? 0; }
			set
			{
				if (Pool != null)
				{
					// Only a value that differs by IsNearlyEqual marks the pool as changed, but
					// the new value is stored either way.
					if (!Pool.TotalAlkalinityTarget.IsNearlyEqual(value))
						PoolWasChanged = true;

					Pool.TotalAlkalinityTarget = value;
				}

				// Notification runs even when there is no pool, so bindings refresh after any
				// assignment.
				NotifyAllPropertiesChanged();
			}
		}

		private bool OutsideRecommendedRange
		{
			get
			{
				// Comparisons use the nullable lifted operators, which return false for null; the
				// explicit null test keeps an empty target counted as outside.
				return (Pool?.SuggestedValues == null) || ((TargetLevel == null) || ((TargetLevel < Pool.SuggestedValues.TotalAlkalinityMin) || (TargetLevel > Pool.SuggestedValues.TotalAlkalinityMax)));
			}
		}

		private bool OutsideIdealRange
		{
			get
			{
				return (Pool?.SuggestedValues == null) || ((TargetLevel == null) || ((TargetLevel < Pool.SuggestedValues.TotalAlkalinityIdealMin) || (TargetLevel > Pool.SuggestedValues.TotalAlkalinityIdealMax)));
			}
		}

		/// <summary>
		/// A target inside the recommended range but outside the ideal one still returns true and
		/// gets the ideal warning text and colour.
		/// </summary>
		public bool OutsideSuggestedRange
		{
			get { return OutsideIdealRange || OutsideRecommendedRange; }
		}

		public string SuggestedRangeWarningText
		{
			get
			{
				// The recommended range is checked first, so a target outside both ranges gets the
				// recommended warning.
				if (OutsideRecommendedRange)
					return TEXT_OUTSIDE_RECOMMENDED;

				if (OutsideIdealRange)
					return TEXT_OUTSIDE_IDEAL;

				return string.Empty;
			}
		}

		public Color SuggestedRangeWarningColor
		{
			get
			{
				if (OutsideRecommendedRange)
					return StyleHelper.AlertRecommendedColor;

				if (OutsideIdealRange)
					return StyleHelper.AlertIdealColor;

				return Color.Transparent;
			}
		}

		/// <summary>
		/// OutsideSuggestedRange appears twice; the duplicate only raises the same change
		/// notification again.
		/// </summary>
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
					"RecommendedText",
					"IdealText",
					"OutsideSuggestedRange",
					"SuggestedRangeWarningText",
					"SuggestedRangeWarningColor",
					"OutsideSuggestedRange"
				};
			}
		}

		public void LoadLastTestLogValues()
		{
			if (Pool == null)
				return;

			// The last reading shows only when both the value and its time exist; a value of 90.4
			// is shown as "90".
			if (Pool.Overview?.TotalAlkalinity != null && Pool.Overview.LastTA != null)
				LastTotalAlkalinity = $"{Pool.Overview.TotalAlkalinity.Value:0}{" • "}{Pool.Overview.LastTA.Value.Humanize()}";

			if (Pool.SuggestedValues != null)
			{
				// The bounds are formatted as whole numbers, for example "80 ↔ 120". Without
				// suggested values both texts stay unset.
				RecommendedText = Pool.SuggestedValues.TotalAlkalinityMin.ToString("0") + " ↔ " + Pool.SuggestedValues.TotalAlkalinityMax.ToString("0");
				IdealText = Pool.SuggestedValues.TotalAlkalinityIdealMin.ToString("0") + " ↔ " + Pool.SuggestedValues.TotalAlkalinityIdealMax.ToString("0");
			}
		}

		public string LastTotalAlkalinity
		{
			get;
			set;
		}

		public string RecommendedText
		{
			get;
			set;
		}

		public string IdealText
		{
			get;
			set;
		}

		/// <summary>
		/// Only the weight is logged, in grams or ounces chosen from the unit the calculator
		/// reports, even though the page also shows a volume.
		/// </summary>
		protected override ChemicalLog GetChemicalLog()
		{
			var result = Calculate();

			return new ChemicalLog
			{
				LogTimestamp = DateTime.UtcNow,
				PoolId = Pool.Id,
				Amount = result.Weight,
				Unit = result.Unit == PoolMath.Units.Metric ? PoolMath.UnitOfMeasurement.Grams : PoolMath.UnitOfMeasurement.Ounces,
				Chemical = PoolMath.ChemicalAdditionType.BakingSoda
			};
		}

		#endregion AdviceViewModel Properties
	}
}
