/*
 * Computes a CSI value from pool readings for an advice screen, recomputing it each time the CSI
 * text is read. Each reading setter raises a change notice for CSI, so the bound view rereads CSI,
 * which calls Recalculate; that call also updates InputRequired, the five band flags and
 * CurrentValue and announces them. The constructor picks a temperature unit, loads readings and
 * target descriptions from the current pool's overview, and may switch the unit to the one stored
 * on the last CSI test log.
 */
using PoolMath;
using PoolMath.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace CydeBex
{
	public sealed class CsiAdviceViewModel : BaseViewModel
	{
		public string PoolTestLogId { get; private set; }
		public INavigation Navigation { get; private set; }
		public string CurrentValue { get; set; }

		/// <summary>
		/// Read through DataClient on every access, so it follows whichever pool is current and may
		/// be null.
		/// </summary>
		public PoolMath.Data.Pool Pool => DataClient.Instance.CurrentPool;

		#region Commands

		private ICommand cancelCommand;
		public ICommand CancelCommand
		{
			// Created on first read and cached in the field, so every binding gets the same
			// command instance.
			get => cancelCommand ?? (cancelCommand = new AsyncCommand(async () =>
			{
				await Navigation.PopModalAsync();
			}));
		}

		private double? ph = null;
		public double? Ph
		{
			get => ph;
			set
			{
				ph = value;
				// Only CSI is announced; rereading CSI runs Recalculate, which refreshes the flags
				// and CurrentValue.
				NotifyPropertyChanged(nameof(CSI));
			}
		}

		private double? totalAlkalinity = null;
		public double? TotalAlkalinity
		{
			get => totalAlkalinity;
			set
			{
				totalAlkalinity = value;
				NotifyPropertyChanged(nameof(CSI));
			}
		}

		private double? calciumHardness = null;
		public double? CalciumHardness
		{
			get => calciumHardness;
			set
			{
				calciumHardness = value;
				NotifyPropertyChanged(nameof(CSI));
			}
		}

		private double? cya = null;
		public double? Cya
		{
			get => cya;
			set
			{
				cya = value;
				NotifyPropertyChanged(nameof(CSI));
			}
		}

		private double? salt = null;
		public double? Salt
		{
			get => salt;
			set
			{
				salt = value;
				NotifyPropertyChanged(nameof(CSI));
			}
		}

		private double? borates = null;
		public double? Borates
		{
			get => borates;
			set
			{
				borates = value;
				NotifyPropertyChanged(nameof(CSI));
			}
		}

		private double? waterTemp = null;
		public double? WaterTemp
		{
			get => waterTemp;
			set
			{
				waterTemp = value;
				NotifyPropertyChanged(nameof(CSI));
			}
		}

		public IEnumerable<PoolMath.ChemicalTypes.EnumItem<Units>> WaterTempUnits => ChemicalTypes.TemperatureUnits;

		private Units selectedWaterTempUnit;
		public Units SelectedWaterTempUnit
		{
			get => selectedWaterTempUnit;
			set
			{
				selectedWaterTempUnit = value;
				// Unlike the readings, this also announces itself, so a picker bound to it updates
				// when the unit is set in code.
				NotifyPropertiesChanged(nameof(CSI), nameof(SelectedWaterTempUnit));
			}
		}
		#endregion

		public string CSI
		{
			get
			{
				var csi = Recalculate();
				// Recalculate must run before InputRequired is read, because it sets that flag;
				// otherwise the result has two decimals, so 0.347 shows as "0.35".
				return !csi.HasValue || InputRequired ? "N/A" : csi.Value.ToString("0.00");
			}
		}

		/// <summary>
		/// Starts true so CSI shows "N/A" until a recalculation finds every required reading.
		/// </summary>
		public bool InputRequired { get; set; } = true;

		public bool ReallyLow { get; set; }

		public bool Low { get; set; }

		public bool ReallyHigh { get; set; }

		public bool High { get; set; }

		public bool Normal { get; set; }

		#region Constructors
		public CsiAdviceViewModel(INavigation navigation, double? lastValue, DateTime? lastTime)
		{
			Navigation = navigation;
			CurrentValue = lastValue is null ? "?" : lastValue.Value.ToString("0.00");
			// Falls back from the pool's temperature unit to the pool's unit system, then to US
			// when there is no pool.
			SelectedWaterTempUnit = Pool?.WaterTempUnitDefault ?? Pool?.Units ?? Units.US;

			// Each reading is assigned through its setter, so every assignment raises a CSI change
			// notice.
			LoadLastTestLogValues();
		}
		#endregion
		#region Formatting and recommendation logic

		private double? Recalculate()
		{
			// Missing readings fall back to zero, except salt, which defaults to 1000; only borates
			// and salt never block the result, so a missing pH requires input like the others.
			var csi = PoolMath.Calculator.CalculateCSI(Ph ?? 0, (int)(TotalAlkalinity ?? 0), (int)(CalciumHardness ?? 0), (int)(Cya ?? 0), (int)(Salt ?? 1000), (int)(Borates ?? 0), (int)(WaterTemp ?? 0), SelectedWaterTempUnit);

			InputRequired = !Ph.HasValue || !TotalAlkalinity.HasValue || !CalciumHardness.HasValue || !Cya.HasValue || !WaterTemp.HasValue;

			// Bands are exclusive: -0.6 is ReallyLow, -0.45 Low, 0.0 Normal, 0.3 High, 0.6
			// ReallyHigh; a NaN result or missing input clears all five.
			ReallyLow = !double.IsNaN(csi) && !InputRequired && csi <= -0.6;
			Low = !double.IsNaN(csi) && !InputRequired && csi <= -0.3 && csi > -0.6;
			ReallyHigh = !double.IsNaN(csi) && !InputRequired && csi >= 0.6;
			High = !double.IsNaN(csi) && !InputRequired && csi >= 0.3 && csi < 0.6;
			Normal = !double.IsNaN(csi) && !InputRequired && csi > -0.3 && csi < 0.3;

			// This overwrites the value passed to the constructor as soon as CSI is first read.
			if (double.IsNaN(csi))
				CurrentValue = "N/A";
			else
				CurrentValue = InputRequired ? "?" : csi.ToString("0.00");

			// The flags and CurrentValue are plain auto-properties, so their change notices are
			// raised here.
			NotifyPropertiesChanged(nameof(InputRequired), nameof(ReallyLow), nameof(ReallyHigh), nameof(Low), nameof(High), nameof(Normal), nameof(CurrentValue));

			return csi;
		}
		#endregion

		#region Data
		public void LoadLastTestLogValues()
		{
			if (Pool is null)
				return;

			Ph = Pool.Overview?.Ph;
			// Each reading is paired with the pool's target description text for display beside
			// it.
			LastPh = Pool.GetPhTargetDescription(true);

			CalciumHardness = Pool.Overview?.CalciumHardness;
			LastCalciumHardness = Pool.GetCalciumHardnessTargetDescription(true);

			TotalAlkalinity = Pool.Overview?.TotalAlkalinity;
			LastTotalAlkalinity = Pool.GetTotalAlkalinityTargetDescription(true);

			Cya = Pool.Overview?.Cya;
			LastCya = Pool.GetCyaTargetDescription(true);

			Salt = Pool.Overview?.Salt;
			LastSalt = Pool.GetSaltTargetDescription(true);

			Borates = Pool.Overview?.Borates;
			LastBorates = Pool.GetBoratesTargetDescription(true);

			WaterTemp = Pool.Overview?.WaterTemp;
			LastWaterTemp = Pool.GetWaterTempTargetDescription();

			var lastCsiLogId = Pool.Overview?.LastLogIdCSI;
			if (!string.IsNullOrEmpty(lastCsiLogId))
			{
				// The unit is taken from the log only if that log is found among the loaded logs,
				// is a TestLog and has a unit stored.
				var lastCsiLog = DataClient.Instance?.Logs?.FirstOrDefault(l => l.Id == lastCsiLogId);
				if (lastCsiLog is TestLog testLog)
				{
					if (testLog.WaterTempUnits.HasValue)
					{
						// Assigning only on a difference avoids a needless CSI recalculation
						// through the setter.
						if (SelectedWaterTempUnit != testLog.WaterTempUnits.Value)
							SelectedWaterTempUnit = testLog.WaterTempUnits.Value;
					}
				}
			}
		}

		public string LastPh { get; set; }
		public string LastCalciumHardness { get; set; }
		public string LastTotalAlkalinity { get; set; }
		public string LastCya { get; set; }
		public string LastSalt { get; set; }
		public string LastBorates { get; set; }
		public string LastWaterTemp { get; set; }
		#endregion
	}
}
