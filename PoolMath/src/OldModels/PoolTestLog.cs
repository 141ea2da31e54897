/*
 * Holds one old-format pool test log: the pool it belongs to, when the test was done, optional
 * chemistry and filter readings, maintenance flags and notes. Readings are nullable so an unset
 * value stays distinct from zero. The constructor stamps the three dates with the current UTC time
 * and sets WaterTempUnitStored to 0.
 */
using System;
using Newtonsoft.Json;

namespace PoolMath.OldModels {

	// Pool Test Log model
	public class PoolTestLog
	{
		[JsonProperty("id")]
		public string Id { get; set; }

		public DateTimeOffset CreatedAt { get; set; }

		public DateTimeOffset UpdatedAt { get; set; }

		public bool Deleted { get; set; }

		//what pool is this test for
		public string PoolId { get; set; }

		//when the test was done
		public DateTimeOffset Timestamp { get; set; }

		//things like free chlorine, combined chlorine, total cholorine, etc
		public double? FreeChlorine { get; set; }
		public double? CombinedChlorine { get; set; }

		public double? Cya { get; set; }
		public double? CalciumHardness { get; set; }

		public double? Ph { get; set; }
		public double? TotalAlkalinity { get; set; }

		public double? Salt { get; set; }

		public double? Borates { get; set; }

		public double? TDS { get; set; }

		public double? CSI { get; set; }

		//pressure and flow meter readout
		public double? FlowRate { get; set; }
		public double? Pressure { get; set; }

		public bool Backwashed { get; set; }
		public bool Brushed { get; set; }
		public bool CleanedFilter { get; set; }

		public string Notes { get; set; }

		public bool Vacuumed { get; set; }

		public double? WaterTemp { get; set; }

		public int? PumpRunTime { get; set; } // number of minutes to run the pump.

		public int? SWGCellPercent { get; set; }

		/// <summary>
		/// Starts at 0 in the constructor rather than null.
		/// </summary>
		public int? WaterTempUnitStored { get; set; }

		public override string ToString()
		{
			// The AzureVersion slot is always filled with an empty string, and PumpRunTime,
			// SWGCellPercent and WaterTempUnitStored are not printed.
			return string.Format("[PoolTestLog: Id={0}, AzureVersion={1}, CreatedAt={2}, UpdatedAt={3}, Deleted={4}, PoolId={5}, Timestamp={6}, FreeChlorine={7}, CombinedChlorine={8}, Cya={9}, CalciumHardness={10}, Ph={11}, TotalAlkalinity={12}, Salt={13}, Borates={14}, TDS={15}, CSI={16}, FlowRate={17}, Pressure={18}, Backwashed={19}, Brushed={20}, CleanedFilter={21}, Notes={22}, Vacuumed={23}, WaterTemp={24}]", Id, "", CreatedAt, UpdatedAt, Deleted, PoolId, Timestamp, FreeChlorine, CombinedChlorine, Cya, CalciumHardness, Ph, TotalAlkalinity, Salt, Borates, TDS, CSI, FlowRate, Pressure, Backwashed, Brushed, CleanedFilter, Notes, Vacuumed, WaterTemp);
		}

		public PoolTestLog()
		{
			this.Timestamp = DateTime.UtcNow;
			// DateTime.UtcNow converts implicitly to a DateTimeOffset with zero offset; CreatedAt
			// and UpdatedAt share one reading while Timestamp takes its own, so they can differ by
			// a few ticks.
			this.CreatedAt = this.UpdatedAt = DateTime.UtcNow;
			this.WaterTempUnitStored = 0;
		}
	}
}
