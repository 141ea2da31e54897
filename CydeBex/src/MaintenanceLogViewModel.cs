/*
 * Backs the maintenance log screen. It fills text summaries of when the pool was last vacuumed,
 * brushed, backwashed, filter-cleaned, closed and opened, and exposes flags that decide which
 * sections appear. Most flags follow the pool's tracking settings and read false when there is no
 * Pool. BeforeSave runs an optional hook before handing on to the base class.
 */
using System;
using PoolMath.Data;

namespace CydeBex
{
	public class MaintenanceLogViewModel : BaseLogViewModel<MaintenanceLog>
	{
		public MaintenanceLogViewModel(MaintenanceLog maintenanceLog, bool fromShortcut = false, Action callback = null) : base(maintenanceLog, fromShortcut, callback)
		{
			if (Pool != null)
			{
				LastVacuumed = Pool.GetLastVacuumedDescription();
				LastBrushed = Pool.GetLastBrushedDescription();
				LastBackwashed = Pool.GetLastBackwashedDescription();
				LastCleanedFilter = Pool.GetLastCleanedFilterDescription();
				LastClosed = Pool.GetLastClosedDescription();
				// The last-closed note shows only when one exists and the log itself is not a
				// closing; a null Log counts as not closed. Opened below follows the same rule.
				HasLastClosed = !string.IsNullOrEmpty(LastClosed) && !(Log?.Closed ?? false);
				LastOpened = Pool.GetLastOpenedDescription();
				HasLastOpened = !string.IsNullOrEmpty(LastOpened) && !(Log?.Opened ?? false);
			}
		}

		public override string BeforeSave(MaintenanceLog log, Pool pool)
		{
			// Invoked with no arguments before the base check; when it is null, nothing extra
			// happens.
			BeforeSaveCallback?.Invoke();

			return base.BeforeSave(log, pool);
		}

		public Action BeforeSaveCallback { get; set; }

		public string LastVacuumed { get; set; }

		public string LastBrushed { get; set; }

		public string LastCleanedFilter { get; set; }

		public string LastBackwashed { get; set; }

		public string LastClosed { get; set; }

		public string LastOpened { get; set; }

		public bool HasLastOpened { get; set; }

		public bool HasLastClosed { get; set; }

		public string LastFilterPressure { get; set; }

		public string LastSWGCellPercent { get; set; }

		public string LastFlowRate { get; set; }

		public bool ShowVacuumed { get { return Pool?.TrackVacuumed ?? false; } }

		public bool ShowBrushed { get { return Pool?.TrackBrushed ?? false; } }

		public bool ShowCleanedFilter { get { return Pool?.TrackCleanedFilter ?? false; } }

		public bool ShowBackwashed { get { return Pool?.TrackBackwashed ?? false; } }

		public bool ShowOpened { get { return true; } }

		public bool ShowClosed { get { return true; } }

		/// <summary>
		/// True when any of the four tracked tasks is on; Opened and Closed are always shown but do
		/// not count here.
		/// </summary>
		public bool ShowMaintenance { get { return ShowVacuumed || ShowBrushed || ShowCleanedFilter || ShowBackwashed; } }

		public bool ShowFilterPressure { get { return Pool?.TrackPressure ?? false; } }

		/// <summary>
		/// Shows only when tracked, while IsEditing is true, and when the log already holds a
		/// value, so a log without one never shows it.
		/// </summary>
		public bool ShowSWGCellPercent { get { return (Pool?.TrackSWGCellPercent ?? false) && IsEditing && Log?.SWGCellPercent.HasValue == true; } }

		public bool ShowFlowRate { get { return Pool?.TrackFlowRate ?? false; } }

		public bool ShowReadings { get { return ShowFilterPressure || ShowSWGCellPercent || ShowFlowRate; } }
	}
}
