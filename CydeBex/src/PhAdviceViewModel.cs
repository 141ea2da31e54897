/*
 * Advice screen model for changing a pool's pH. It feeds the current reading, the pool's pH
 * target, total alkalinity, borates, volume and the chosen pH-up or pH-down chemical into
 * PoolMath.Calculator.CalculatePh. Volume, Weight and the visibility flags are recomputed on every
 * read, so setters that change an input raise notifications for them rather than caching results.
 * Chemical choices and the target are written straight into Pool, and PoolWasChanged is flagged
 * when they differ. LoadLastTestLogValues, called from the constructor, builds the display strings
 * from the pool's last readings, and GetChemicalLog turns the current advice into a ChemicalLog.
 */
using System;
using System.Collections.Generic;
using Humanizer;
using Humanizer.Localisation;
using Xamarin.Forms;
using PoolMath;
using static PoolMath.ChemicalTypes;
using PoolMath.Data;

namespace CydeBex
{
	public sealed class PhAdviceViewModel : BaseAdviceViewModel
	{
		private double? totalAlkalinity = null;
		private double? borates = null;

		#region Constructors

		public PhAdviceViewModel(double? lastValue, DateTime? lastTime) : base(lastValue, lastTime)
		{
			CurrentValue = lastValue ?? 0;

			LoadLastTestLogValues();
		}

		#endregion Constructors

		#region Properties

		public double? TotalAlkalinity
		{
			get { return totalAlkalinity; }
			set
			{
				totalAlkalinity = value;

				// Volume and Weight are computed from this value, so the UI is told to re-read
				// them.
				NotifyPropertiesChanged
				(
					"Volume",
					"Weight"
				);
			}
		}

		public double? Borates
		{
			get { return borates; }
			set
			{
				borates = value;

				NotifyPropertiesChanged
				(
					"Volume",
					"Weight"
				);
			}
		}

		public IEnumerable<EnumItem<PhUpType>> PhUpChemicalTypes
		{
			get { return ChemicalTypes.PhUpTypes; }
		}

		public PhUpType PhUpType
		{
			// Defaults to Aeration when there is no pool.
			get { return Pool?.PhUpType ?? PhUpType.Aeration; }
			set
			{
				// PoolWasChanged is set only on a real change, not when the same chemical is
				// selected again.
				if (Pool != null && Pool.PhUpType != value)
					PoolWasChanged = true;

				if (Pool != null)
					Pool.PhUpType = value;

				NotifyAllPropertiesChanged();
			}
		}

		public IEnumerable<EnumItem<PhDownType>> PhDownChemicalTypes
		{
			get { return ChemicalTypes.PhDownTypes; }
		}

		public PhDownType PhDownType
		{
			get
			{
				return Pool.PhDownType;
			}
			set
			{
				if (Pool.PhDownType != value)
					PoolWasChanged = true;

				Pool.PhDownType = value;

				NotifyAllPropertiesChanged();
			}
		}

		public bool IsLowerWeightVisible
		{
			// When lowering, exactly one display shows: weight for granular pH down, volume for
			// any other pH-down type.
			get { return Lower && PhDownType == PhDownType.PhDownGranular; }
		}

		public bool IsLowerVolumeVisible
		{
			get { return Lower && PhDownType != PhDownType.PhDownGranular; }
		}

		public bool IsAdditionVisible
		{
			// True when lowering with either display, or when raising.
			get { return IsLowerVolumeVisible | IsLowerWeightVisible | Raise; }
		}

		#endregion Properties

		#region Private Properties

		private PoolMath.Calculator.PhCalculationResult Calculate()
		{
			// Nulls become 0, and alkalinity and borates are truncated to whole numbers before the
			// call; e.g. an alkalinity of 85.9 is passed as 85.
			return PoolMath.Calculator.CalculatePh
				(
					Pool.PhUpType,
					Pool.PhDownType,
					CurrentValue ?? 0,
					Target(),
					(int)TotalAlkalinity.GetValueOrDefault(),
					(int)Borates.GetValueOrDefault(),
					PoolVolume,
					PoolVolumeUnit.Value,
					Pool.Units
				);
		}

		#endregion Private Properties

		#region AdviceViewModel Properties

		public FormattedString Volume
		{
			get
			{
				// Calculated afresh on each read: the exact amount, then the same volume in
				// friendly units, then the closing phrase.
				var result = Calculate();

				return FormatAdvice
				(
					new Tuple<string, string, string>("Add",
						PoolMath.Calculator.FormatVolume(result.Volume, Pool.Units),
						Environment.NewLine),

					new Tuple<string, string, string>("or",
						PoolMath.FriendlyUnits.FriendlyVolume(result.Volume, Pool.Units),
						Environment.NewLine),

					new Tuple<string, string, string>("by volume to reach your target.", null, null)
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

					new Tuple<string, string, string>("by weight to reach your target.", null, null)
				);
			}
		}

		public override Func<double> Target
		{
			// Returns a lambda that reads TargetLevel when called, so it reflects the current
			// target; a missing target counts as 0.
			get { return () => TargetLevel ?? 0; }
		}

		public double? TargetLevel
		{
			get { return Pool?.PhTarget; }
			set
			{
				if (Pool != null)
				{
					// IsNearlyEqual keeps tiny floating-point differences from marking the pool as
					// changed. Without a pool nothing is stored, but notifications are still
					// raised.
					if (!Pool.PhTarget.IsNearlyEqual(value))
						PoolWasChanged = true;

					Pool.PhTarget = value;
				}

				NotifyAllPropertiesChanged();
			}
		}

		private bool OutsideRecommendedRange
		{
			get
			{
				// A missing table of suggested values or a missing target counts as outside; e.g.
				// with PhMin 7.2 and PhMax 7.8, a target of 8.0 is outside and 7.5 is not.
				return (Pool?.SuggestedValues == null) || ((TargetLevel == null) || ((TargetLevel.Value < Pool.SuggestedValues.PhMin) || (TargetLevel.Value > Pool.SuggestedValues.PhMax)));
			}
		}

		private bool OutsideIdealRange
		{
			get
			{
				return (Pool?.SuggestedValues == null) || ((TargetLevel == null) || ((TargetLevel.Value < Pool.SuggestedValues.PhIdealMin) || (TargetLevel.Value > Pool.SuggestedValues.PhIdealMax)));
			}
		}

		public bool OutsideSuggestedRange
		{
			get { return OutsideIdealRange || OutsideRecommendedRange; }
		}

		public string SuggestedRangeWarningText
		{
			get
			{
				// The recommended range is checked first, so its text wins when a target misses
				// both ranges.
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

		protected override string[] AllPropertiesToNotify
		{
			get
			{
				// Lists every property that depends on the pool, target or chemical choice.
				return new string[]
				{
					"Pool",
					"Raise",
					"Lower",
					"NoChange",
					"Volume",
					"Weight",
					"IsLowerWeightVisible",
					"IsLowerVolumeVisible",
					"RecommendedText",
					"IdealText",
					"OutsideSuggestedRange",
					"SuggestedRangeWarningText",
					"SuggestedRangeWarningColor",
					"PhUpType",
					"PhDownType",
					"IsAdditionVisible"
				};
			}
		}

		public void LoadLastTestLogValues()
		{
			if (Pool == null)
				return;

			// LastPh is set only when both the reading and its time exist; it shows the reading to
			// one decimal, then its humanized age.
			if (Pool.Overview?.Ph != null && Pool.Overview.LastPH != null)
				LastPh = $"{Pool.Overview.Ph.Value:0.0}{" • "}{Pool.Overview.LastPH.Value.Humanize()}";

			// Going through the property setter also notifies Volume and Weight.
			TotalAlkalinity = Pool.Overview?.TotalAlkalinity;

			// The alkalinity line always starts with the target range; the latest reading and its
			// age are appended only when both exist.
			string lastTotalAlkalinity = "Target: " + Pool.SuggestedValues.TotalAlkalinityMin.ToString() + " - " + Pool.SuggestedValues.TotalAlkalinityMax.ToString();

			if (Pool.Overview?.TotalAlkalinity != null && Pool.Overview.LastTA != null)
				lastTotalAlkalinity += "   (" + Pool.Overview.TotalAlkalinity.Value.ToString("0") + " • " + Pool.Overview.LastTA.Value.Humanize() + ")";

			LastTotalAlkalinity = lastTotalAlkalinity;

			Borates = Pool.Overview?.Borates;

			string lastBorates = string.Empty;

			// Borate target text appears only when both bounds are set; otherwise the line is
			// empty or holds only the reading.
			if (Pool.BoratesMin != null && Pool.BoratesMax != null)
				lastBorates += $"Target: {Pool.BoratesMin.Value:0.0} ↔ {Pool.BoratesMax.Value:0.0}";

			if (Pool.Overview?.Borates != null && Pool.Overview.LastBorates != null)
				lastBorates += "   (" + Pool.Overview.Borates.Value.ToString("0.0") + " • " + Pool.Overview.LastBorates.Humanize() + ")";

			LastBorates = lastBorates;

			if (Pool.SuggestedValues != null)
			{
				RecommendedText = Pool.SuggestedValues.PhMin.ToString("0.0") + " ↔ " + Pool.SuggestedValues.PhMax.ToString("0.0");
				IdealText = Pool.SuggestedValues.PhIdealMin.ToString("0.0") + " ↔ " + Pool.SuggestedValues.PhIdealMax.ToString("0.0");
			}
		}

		public string LastTotalAlkalinity
		{
			get;
			set;
		}

		public string LastBorates
		{
			get;
			set;
		}

		public string LastPh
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

		protected override ChemicalLog GetChemicalLog()
		{
			var result = Calculate();

			var log = new ChemicalLog
			{
				LogTimestamp = DateTime.UtcNow,
				PoolId = Pool.Id
			};

			// Liquid pH down is recorded by volume; every other case, including any raise, is
			// recorded by weight. Metric results use millilitres or grams, others fluid ounces or
			// ounces.
			if (IsLowerVolumeVisible)
			{
				log.Amount = result.Volume;
				log.Unit = result.Unit == PoolMath.Units.Metric ? PoolMath.UnitOfMeasurement.Milliliters : PoolMath.UnitOfMeasurement.FluidOunces;
			}
			else
			{
				log.Amount = result.Weight;
				log.Unit = result.Unit == PoolMath.Units.Metric ? PoolMath.UnitOfMeasurement.Grams : PoolMath.UnitOfMeasurement.Ounces;
			}

			// The chemical follows the direction: the pH-up choice when raising, otherwise the
			// pH-down choice.
			if (Raise)
				log.Chemical = ChemicalTypes.GetAdditionType(PhUpType);
			else
				log.Chemical = ChemicalTypes.GetAdditionType(PhDownType);

			return log;
		}

		#endregion AdviceViewModel Properties
	}
}
