/*
 * Holds one test log row read from an import, with the readings, maintenance flags and notes of a
 * stored log plus a free-text Type, but no id, pool id or TDS. FIELD_MAPPINGS pairs each property
 * name with a type and a list of lowercase alias strings, such as "fc", "bleach" and "chlorine"
 * for FreeChlorine. The list is static and shared by all instances.
 */
using System;
using System.Collections.Generic;

namespace PoolMath {
	public class TestLogImport
	{
		public DateTime Timestamp { get; set; }
		public double? FreeChlorine { get; set; }

		public double? CombinedChlorine { get; set; }

		public double? Cya { get; set; }

		public double? CalciumHardness { get; set; }

		public double? Ph { get; set; }

		public double? TotalAlkalinity { get; set; }

		public double? Salt { get; set; }

		public double? Borates { get; set; }

		public double? CSI { get; set; }

		public double? FlowRate { get; set; }

		public double? Pressure { get; set; }

		public bool Backwashed { get; set; }

		public bool Brushed { get; set; }

		public bool CleanedFilter { get; set; }

		public string Notes { get; set; }

		public bool Vacuumed { get; set; }

		public double? WaterTemp { get; set; }

		public int? PumpRunTime { get; set; }

		public int? SWGCellPercent { get; set; }

		public string Type { get; set; }

		/// <summary>
		/// Each of the 21 properties has exactly one entry, and no alias appears under two entries,
		/// so an alias points to at most one property; a new property needs its own entry with
		/// aliases not used elsewhere.
		/// </summary>
		public static readonly List<FieldMappingDefinition> FIELD_MAPPINGS = new List<FieldMappingDefinition> {
			new FieldMappingDefinition("Timestamp", typeof(DateTime), "date", "time", "timestamp", "when", "date time", "date/time", "datetime"),
			new FieldMappingDefinition("FreeChlorine", typeof(double?), "fc", "bleach", "chlorine", "freechlorine", "sanitizer"),
			new FieldMappingDefinition("CombinedChlorine", typeof(double?), "cc", "combinedchlorine"),
			new FieldMappingDefinition("Cya", typeof(double?), "cya", "cyanuricacid"),
			new FieldMappingDefinition("CalciumHardness", typeof(double?), "ch", "calciumhardness", "calchard", "calchardness"),
			new FieldMappingDefinition("Ph", typeof(double?), "ph"),
			new FieldMappingDefinition("TotalAlkalinity", typeof(double?), "ta", "totalalkalinity", "totalalk", "totalk"),
			new FieldMappingDefinition("Salt", typeof(double?), "salt", "sodium", "sa"),
			new FieldMappingDefinition("Borates", typeof(double?), "borates", "bor"),
			new FieldMappingDefinition("CSI", typeof(double?), "csi"),
			new FieldMappingDefinition("FlowRate", typeof(double?), "flow", "flowrate"),
			new FieldMappingDefinition("Pressure", typeof(double?), "pressure", "filterpressure", "psi", "filterpsi"),
			new FieldMappingDefinition("WaterTemp", typeof(double?), "temp", "temperature", "degrees"),
			new FieldMappingDefinition("Backwashed", typeof(double?), "backwashed", "backwash"),
			new FieldMappingDefinition("Brushed", typeof(double?), "brush", "brushed"),
			new FieldMappingDefinition("Vacuumed", typeof(double?), "vac", "vacuumed"),
			new FieldMappingDefinition("CleanedFilter", typeof(double?), "cleanedfilter", "filter"),
			new FieldMappingDefinition("Notes", typeof(string), "notes", "note", "observations", "desc", "description"),
			new FieldMappingDefinition("PumpRunTime", typeof(double?), "pump", "runtime", "pumprun", "pumpruntime", "pumphours"),
			new FieldMappingDefinition("SWGCellPercent", typeof(double?), "swgcell", "swgcellpercent", "swg"),
			new FieldMappingDefinition("Type", typeof(string), "type", "action", "logtype", "what")
		};
	}
}
