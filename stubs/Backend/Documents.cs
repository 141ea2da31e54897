// Backend stand-in: the server's work on documents: a pool's Overview computed from its logs,
// and a backup file (V1 or V2, as the app sends it to backup/import) read into pools and logs.
using System;
using System.Collections.Generic;
using System.Linq;
using PoolMath;
using PoolMath.Data;
using PoolMath.OldModels;

namespace Backend
{
    public static class Documents
    {
        /// <summary>
        /// The latest value of each reading and the last date of each chore, from the pool's logs.
        /// </summary>
        public static Overview ComputeOverview(IEnumerable<Log> poolLogs)
        {
            var o = new Overview();
            var ordered = poolLogs
                .OrderBy(l => l.LogTimestamp)
                .ThenBy(l => l.Timestamp)
                .ThenBy(l => l.Id, StringComparer.Ordinal);

            // Oldest first, so each later log overwrites what it has.
            foreach (var log in ordered)
            {
                var at = log.LogTimestamp;

                if (log is TestLog t)
                {
                    if (t.FreeChlorine.HasValue) (o.FreeChlorine, o.LastFC) = (t.FreeChlorine, at);
                    if (t.CombinedChlorine.HasValue) (o.CombinedChlorine, o.LastCC) = (t.CombinedChlorine, at);
                    if (t.Ph.HasValue) (o.Ph, o.LastPH) = (t.Ph, at);
                    if (t.TotalAlkalinity.HasValue) (o.TotalAlkalinity, o.LastTA) = (t.TotalAlkalinity, at);
                    if (t.CalciumHardness.HasValue) (o.CalciumHardness, o.LastCH) = (t.CalciumHardness, at);
                    if (t.Cya.HasValue) (o.Cya, o.LastCYA) = (t.Cya, at);
                    if (t.Salt.HasValue) (o.Salt, o.LastSalt) = (t.Salt, at);
                    if (t.Borates.HasValue) (o.Borates, o.LastBorates) = (t.Borates, at);
                    if (t.WaterTemp.HasValue) (o.WaterTemp, o.LastWaterTemp) = (t.WaterTemp, at);
                    if (t.CSI.HasValue) (o.CSI, o.LastCSI, o.LastLogIdCSI) = (t.CSI, at, t.Id);
                }
                else if (log is MaintenanceLog m)
                {
                    if (m.Pressure.HasValue) (o.Pressure, o.LastPressure) = (m.Pressure, at);
                    if (m.FlowRate.HasValue) (o.FlowRate, o.LastFlowRate) = (m.FlowRate, at);
                    if (m.SWGCellPercent.HasValue) (o.SWGCellPercent, o.LastSWGCellPercent) = (m.SWGCellPercent, at);
                    if (m.PumpRunTime.HasValue) (o.PumpRunTime, o.LastPumpRunTime) = (m.PumpRunTime, at);
                    if (m.Backwashed) o.LastBackwashed = at;
                    if (m.Brushed) o.LastBrushed = at;
                    if (m.CleanedFilter) o.LastCleanedFilter = at;
                    if (m.Vacuumed) o.LastVacuumed = at;
                    if (m.Opened) o.LastOpened = at;
                    if (m.Closed) o.LastClosed = at;
                }
            }

            return o;
        }

        /// <summary>
        /// Pools and logs of a backup. A V1 backup has only pool ids (its Configurations) and
        /// combined test logs: each becomes a test log (readings), a maintenance log (chores and
        /// equipment readings) and a note log (notes), for whichever parts it has; its pools are
        /// only created where missing (isV1 tells the caller so).
        /// </summary>
        public static (List<Pool> Pools, List<Log> Logs, bool IsV1) ReadBackup(string json)
        {
            if (BackupLoader.DetermineVersion(json) == BackupVersion.V2)
            {
                var v2 = BackupLoader.ParseV2(json);
                return (v2.Pools?.Where(p => p != null && !p.Deleted).ToList() ?? new List<Pool>(),
                    v2.Logs?.Where(l => l != null && !l.Deleted).ToList() ?? new List<Log>(), false);
            }

            var v1 = BackupLoader.ParseV1(json);
            var oldLogs = (v1.TestLogs ?? new List<PoolTestLog>()).Where(l => l != null && !l.Deleted).ToList();
            var poolIds = (v1.Configurations ?? new List<AppConfig>()).Select(c => c?.Id)
                .Concat(oldLogs.Select(l => l.PoolId))
                .Where(id => !string.IsNullOrEmpty(id))
                .Distinct();
            var pools = poolIds.Select(id => new Pool { Id = id, Name = "Imported Pool" }).ToList();

            var logs = new List<Log>();
            foreach (var old in oldLogs.Where(l => !string.IsNullOrEmpty(l.PoolId)))
            {
                var id = string.IsNullOrEmpty(old.Id) ? Guid.NewGuid().ToString() : old.Id;
                var at = old.Timestamp.UtcDateTime;

                if (old.FreeChlorine.HasValue || old.CombinedChlorine.HasValue || old.Ph.HasValue || old.TotalAlkalinity.HasValue ||
                    old.CalciumHardness.HasValue || old.Cya.HasValue || old.Salt.HasValue || old.Borates.HasValue ||
                    old.CSI.HasValue || old.WaterTemp.HasValue)
                {
                    var unit = old.WaterTempUnitStored;
                    logs.Add(new TestLog
                    {
                        Id = id, PoolId = old.PoolId, LogTimestamp = at,
                        FreeChlorine = old.FreeChlorine, CombinedChlorine = old.CombinedChlorine, Ph = old.Ph,
                        TotalAlkalinity = old.TotalAlkalinity, CalciumHardness = old.CalciumHardness, Cya = old.Cya,
                        Salt = old.Salt, Borates = old.Borates, CSI = old.CSI, WaterTemp = old.WaterTemp,
                        WaterTempUnits = old.WaterTemp.HasValue && unit >= 0 && unit <= (int)Units.Imperial ? (Units)unit : (Units?)null,
                    });
                }

                if (old.Backwashed || old.Brushed || old.CleanedFilter || old.Vacuumed || old.Pressure.HasValue ||
                    old.FlowRate.HasValue || old.PumpRunTime.HasValue || old.SWGCellPercent.HasValue)
                {
                    logs.Add(new MaintenanceLog
                    {
                        Id = id + "-maint", PoolId = old.PoolId, LogTimestamp = at,
                        Backwashed = old.Backwashed, Brushed = old.Brushed, CleanedFilter = old.CleanedFilter,
                        Vacuumed = old.Vacuumed, Pressure = old.Pressure, FlowRate = old.FlowRate,
                        PumpRunTime = old.PumpRunTime, SWGCellPercent = old.SWGCellPercent,
                    });
                }

                if (!string.IsNullOrWhiteSpace(old.Notes))
                {
                    logs.Add(new NoteLog { Id = id + "-note", PoolId = old.PoolId, LogTimestamp = at, Notes = old.Notes });
                }
            }

            return (pools, logs, true);
        }
    }
}
