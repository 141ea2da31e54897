/*
 * Keeps a local LiteDB copy of pools, logs, cost types, SWG models and deletion records in one
 * database file under the app cache directory. Save methods upsert whole documents, and each
 * GetNewest*Timestamp method returns the largest Timestamp in its collection, or null when it is
 * empty. HandleDeletes removes the logs and pools named by deletion records and then stores the
 * records themselves. The schedule methods pick pump-schedule change logs for a pool and pass them
 * to PumpScheduling to compute per-day results.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using LiteDB;
using PoolMath;
using PoolMath.Data;
using Xamarin.Essentials;

namespace CydeBex.Services
{
    public class LocalDb
    {
        readonly LiteDatabase database;
        private ILiteCollection<Pool> pools;
        private ILiteCollection<Log> logs;
        private ILiteCollection<CostType> costTypes;
        private ILiteCollection<SwgModel> swgModels;
        private ILiteCollection<DeletedDocument> deletes;

        string databaseFilePath;
        /// <summary>
        /// Bounds used in FindLogs when from or to is null, so an open end covers logs from the
        /// start of 2000 to the start of 2999; logs outside that window are excluded even when both
        /// ends are null.
        /// </summary>
        static readonly DateTime minDate = new DateTime(2000, 1, 1);
        static readonly DateTime maxDate = new DateTime(2999, 1, 1);

        public LocalDb()
        {
            databaseFilePath = Path.Combine(FileSystem.CacheDirectory, "poolmath.litedb");
            database = new LiteDatabase(databaseFilePath);

            pools = database.GetCollection<Pool>();
            logs = database.GetCollection<Log>();
            costTypes = database.GetCollection<CostType>();
            swgModels = database.GetCollection<SwgModel>();
            deletes = database.GetCollection<DeletedDocument>();
            
            // Timestamp indexes serve the GetNewest*Timestamp queries, and the LogTimestamp index
            // serves the date-ordered and date-range log queries; cost types and SWG models get no
            // index.
            pools.EnsureIndex(p => p.Timestamp);
            
            logs.EnsureIndex(l => l.Timestamp);
            logs.EnsureIndex(l => l.Deleted);
            logs.EnsureIndex(l => l.LogTimestamp);
            
            deletes.EnsureIndex(d => d.Timestamp);
        }
        
        /// <summary>
        /// Drops every collection, deletion records included, while the database file itself
        /// remains. A drop that throws is skipped so the remaining collections are still dropped.
        /// </summary>
        public void Logout()
        {
            // Names are copied into an array first, so the loop does not enumerate the collection
            // list while collections are being dropped.
            var collections = database.GetCollectionNames().ToArray();
            foreach (var col in collections)
            {
                try
                {
                    database.DropCollection(col);
                }
                catch
                {
                    // ignore error
                }
            }
        }

        #region READ METHODS
        
        /// <summary>
        /// Looks up by document id and returns null when no pool with that id is stored.
        /// </summary>
        public Pool? LoadPool(string poolId)
        {
            return pools.FindById(poolId);
        }
        
        public IEnumerable<Log> LoadLogs()
        {
            // The ordering runs in memory over the full result of FindAll, newest LogTimestamp
            // first.
            return logs.FindAll().OrderByDescending(l => l.LogTimestamp);
        }

        public IEnumerable<Log> LoadLogs(string poolId)
        {
            // Filters by pool in the database but sorts in memory; FindLogs(poolId) gives the same
            // order with the sorting done inside the query.
            return logs.Find(l => l.PoolId == poolId).OrderByDescending(l => l.LogTimestamp);
        }
        
        public DateTime? GetNewestLogTimestamp()
        {
            // Orders by the record Timestamp, not LogTimestamp, and returns null when there are no
            // logs.
            return logs.Query().OrderByDescending(l => l.Timestamp).FirstOrDefault()?.Timestamp;
        }
        
        public IEnumerable<Pool> LoadPools()
        {
            return pools.FindAll();
        }
        
        public DateTime? GetNewestPoolTimestamp()
        {
            return pools.Query().OrderByDescending(p => p.Timestamp).FirstOrDefault()?.Timestamp;
        }

        public IEnumerable<CostType> LoadCostTypes()
        {
            return costTypes.FindAll();
        }
        
        public DateTime? GetNewestCostTypeTimestamp()
        {
            return costTypes.Query().OrderByDescending(l => l.Timestamp).FirstOrDefault()?.Timestamp;
        }

        public IEnumerable<SwgModel> LoadSwgModels()
        {
            return swgModels.FindAll();
        }
        
        public DateTime? GetNewestSwgModelTimestamp()
        {
            return swgModels.Query().OrderByDescending(l => l.Timestamp).FirstOrDefault()?.Timestamp;
        }

        public IEnumerable<Log> FindLogs(string poolId)
        {
            return logs.Query().Where(l => l.PoolId == poolId)
                .OrderByDescending(l => l.LogTimestamp)
                .ToEnumerable();
        }

        public IEnumerable<Log> FindLogs(string poolId, DateTime? from, DateTime? to)
        {
            // Both ends are inclusive and compared as instants, so a to value at midnight excludes
            // every later log from that same day.
            return logs.Query().Where(l => l.PoolId == poolId)
                .Where(l => l.LogTimestamp >= (from ?? minDate) && l.LogTimestamp <= (to ?? maxDate))
                .OrderByDescending(l => l.LogTimestamp)
                .ToEnumerable();
        }

        public DateTime? GetNewestDeletesTimestamp()
        {
            return deletes.Query().OrderByDescending(d => d.Timestamp).FirstOrDefault()?.Timestamp;
        }

        #endregion

        #region UPDATE METHODS
        
        public void SaveLogs(IEnumerable<Log> items)
        {
            logs.Upsert(items);
        }

        public void SaveLog(Log item)
        {
            logs.Upsert(item);
        }
        
        public void DeleteLog(string logId)
        {
            logs.Delete(logId);
        }
        
        public void SavePools(IEnumerable<Pool> items)
        {
            pools.Upsert(items);
        }
        
        public void SavePool(Pool item)
        {
            pools.Upsert(item);
        }
        
        public void DeletePool(string poolId)
        {
            pools.Delete(poolId);
        }

        public void SaveCostTypes(IEnumerable<CostType> items)
        {
            costTypes.Upsert(items);
        }
        
        public void SaveSwgModels(IEnumerable<SwgModel> items)
        {
            swgModels.Upsert(items);
        }

        /// <summary>
        /// Processes records in order: a log type removes the log with DeletedId, "pool" removes
        /// the pool, and any other type is only recorded. Removing a pool here leaves its logs in
        /// place.
        /// </summary>
        public void HandleDeletes(IEnumerable<DeletedDocument> deletedDocuments)
        {
            // delete items, since we don't have logical delete mechanism for pool/tests on the client
            foreach (var doc in deletedDocuments)
            {
                if (Log.IsLogType(doc.DeletedType))
                {
                    DeleteLog(doc.DeletedId);
                }
                else if (doc.DeletedType == "pool")
                {
                    DeletePool(doc.DeletedId);
                }
            }
            
            // Storing the records after applying them lets GetNewestDeletesTimestamp report the
            // newest record handled.
            deletes.Upsert(deletedDocuments);
        }

        /// <summary>
        /// Returns the latest non-override pump-schedule change for the pool logged at or before
        /// the last millisecond of the given day, or null; for day 5, a change from day 3 is
        /// returned unless one from day 4 or 5 exists.
        /// </summary>
        PumpScheduleChangeLog? GetScheduleChangeLogForDay(DateTime day, Pool pool)
        {
            // Built from the date parts with Utc kind, so the time of day and Kind of the argument
            // are ignored.
            var maxOfDay = new DateTime(day.Year, day.Month, day.Day, 23, 59, 59, 999, DateTimeKind.Utc);
            return (logs.Query()
                .Where(l => l.Type == "pumpschedule" && l.PoolId == pool.Id && !((PumpScheduleChangeLog)l).IsOverride &&
                            l.LogTimestamp <= maxOfDay)
                .OrderByDescending(l => l.LogTimestamp)
                .FirstOrDefault() as PumpScheduleChangeLog);
        }

        public ScheduleDayCalculation CalculateSchedule(DateTime day, Pool pool)
        {
            var change = GetScheduleChangeLogForDay(day, pool);
            // Holds exactly one entry, which is null when the pool has no qualifying change.
            var changes = new List<PumpScheduleChangeLog>() { change };
            
            return PumpScheduling.CalculateSchedule(day, pool, changes);
        }

        /// <summary>
        /// Gathers pump-schedule changes for the pool logged from the end of the start day through
        /// the end of the end day, overrides included, then prepends the non-override change in
        /// effect on the start day.
        /// </summary>
        public IEnumerable<ScheduleDayCalculation> CalculateSchedules(DateTime start, DateTime end, Pool pool)
        {
            // This is the end of the start day, so changes earlier that day are
            // left out here and covered by the insert below.
            var startMaxOfDay = new DateTime(start.Year, start.Month, start.Day, 23, 59, 59, 999, DateTimeKind.Utc);
            var endMaxOfDay = new DateTime(end.Year, end.Month, end.Day, 23, 59, 59, 999, DateTimeKind.Utc);
            // The query applies no ordering, so changes arrive in the order the database returns
            // them.
            var changes = logs.Query()
                .Where(l => l.Type == "pumpschedule" && l.PoolId == pool.Id
                                                       && l.LogTimestamp >= startMaxOfDay
                                                       && l.LogTimestamp <= endMaxOfDay)
                .Select(l => (PumpScheduleChangeLog)l)
                .ToList();

            // The lookup runs twice, once to test and once to insert; index 0 puts it ahead of the
            // range changes.
            if (GetScheduleChangeLogForDay(start, pool) != null)
            {
                changes.Insert(0, GetScheduleChangeLogForDay(start, pool));
            }

            return PumpScheduling.CalculateSchedules(start, end, pool, changes);
        }

        #endregion
    }
}
