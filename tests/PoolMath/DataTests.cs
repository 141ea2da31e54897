/*
 * Checks the JSON side of the data model: logs read from a mixed array into the class named by
 * their type field, backups recognized by shape and read in either format, timestamps as whole
 * epoch seconds, duration text parsed into TimeSpans, and the dirty state of an edited log. Two
 * tests change process-wide settings, the current culture and the TZ variable. They restore the
 * old values in finally blocks so later tests see them unchanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using PoolMath;
using PoolMath.Data;
using Xunit;

namespace CydeBex.Tests.PoolMath
{
    public class DataTests
    {
        [Fact]
        public void Timeline_LogsAreReadIntoTheirClasses()
        {
            // The type field picks the class for each entry, and _ts holds the timestamp in epoch
            // seconds, so 86400 is one day after the epoch.
            var json = @"[
                {""type"":""testlog"",""id"":""1"",""poolId"":""p"",""freeChlorine"":4.5,""_ts"":86400},
                {""type"":""chemlog"",""id"":""2"",""chemical"":0,""amount"":64,""unit"":6},
                {""type"":""maintlog"",""id"":""3"",""backwashed"":true},
                {""type"":""notelog"",""id"":""4"",""notes"":""Opened the pool""},
                {""type"":""weatherlog"",""id"":""5""},
                {""type"":""costlog"",""id"":""6"",""cost"":12.5},
                {""type"":""pumpschedule"",""id"":""7"",""dailySchedule"":{""segments"":[{""startTime"":""08:00:00"",""endTime"":""12:00:00""}]}}
            ]";

            var logs = JsonConvert.DeserializeObject<List<Log>>(json);

            Assert.Equal(new[] { typeof(TestLog), typeof(ChemicalLog), typeof(MaintenanceLog), typeof(NoteLog), typeof(WeatherLog), typeof(CostLog), typeof(PumpScheduleChangeLog) },
                logs.Select(l => l.GetType()));
            var test = (TestLog)logs[0];
            Assert.Equal(4.5, test.FreeChlorine);
            Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc), test.Timestamp);
            // Chemical 0 reads back as Bleach.
            Assert.Equal(ChemicalAdditionType.Bleach, ((ChemicalLog)logs[1]).Chemical);
            Assert.True(((MaintenanceLog)logs[2]).Backwashed);
            Assert.Equal("Opened the pool", ((NoteLog)logs[3]).Notes);
            // The segment's "12:00:00" string becomes a TimeSpan of twelve hours.
            Assert.Equal(TimeSpan.FromHours(12), ((PumpScheduleChangeLog)logs[6]).DailySchedule.Segments[0].EndTime);
            // Each log class carries its own API route; the weather log is left out of this
            // comparison.
            Assert.Equal(new[] { "testlogs", "chemlogs", "maintenancelogs", "notelogs", "costlogs", "pumpschedules" },
                logs.Where(l => !(l is WeatherLog)).Select(l => l.ApiRoute));

            // An unknown type value throws ArgumentOutOfRangeException instead of giving a base
            // Log.
            Assert.Throws<ArgumentOutOfRangeException>(() => JsonConvert.DeserializeObject<List<Log>>(@"[{""type"":""other""}]"));
        }

        [Fact]
        public void Backups_V1AndV2()
        {
            var v1 = @"{""Configurations"":[{""id"":""c""}],""TestLogs"":[{""id"":""t"",""FreeChlorine"":3.0}]}";
            // A top-level Configurations and TestLogs layout is recognized as version 1.
            Assert.Equal(BackupVersion.V1, BackupLoader.DetermineVersion(v1));
            var old = BackupLoader.ParseV1(v1);
            Assert.Equal(3.0, old.TestLogs.Single().FreeChlorine);

            var backup = new BackupV2
            {
                BackupDate = new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc),
                Pools = { new Pool { Id = "p", Name = "Backyard", Volume = 15000 } },
                Logs = { new TestLog { Id = "t", PoolId = "p", Ph = 7.5 }, new NoteLog { Id = "n", Notes = "x" } }
            };
            var v2 = JsonConvert.SerializeObject(backup);
            // BackupDate is written as a number of epoch seconds, not as a date string.
            Assert.Contains("\"BackupDate\":1767225600", v2);
            Assert.Equal(BackupVersion.V2, BackupLoader.DetermineVersion(v2));

            var read = BackupLoader.ParseV2(v2);
            Assert.Equal(15000, read.Pools.Single().Volume);
            // Version 2 logs keep their concrete classes and their order through the round trip.
            Assert.Equal(7.5, Assert.IsType<TestLog>(read.Logs[0]).Ph);
            Assert.IsType<NoteLog>(read.Logs[1]);
            // Text that is not JSON throws from DetermineVersion instead of returning a version.
            Assert.ThrowsAny<JsonException>(() => BackupLoader.DetermineVersion("not json"));
        }

        [Fact]
        public void EpochConverter_WholeSecondsOnly()
        {
            var model = new NoteLog { Timestamp = new DateTime(1970, 1, 1, 0, 1, 30, 900, DateTimeKind.Utc) };
            // The 900 milliseconds are dropped, not rounded, so 90.9 seconds are written as 90.
            Assert.Contains("\"_ts\":90,", JsonConvert.SerializeObject(model));
            // A quoted _ts is rejected, because the converter reads only a JSON number.
            Assert.ThrowsAny<Exception>(() => JsonConvert.DeserializeObject<NoteLog>(@"{""type"":""notelog"",""_ts"":""90""}"));
        }

        [Fact]
        public void Dehumanizer_UnitsAndBareMinutes()
        {
            Assert.Equal(TimeSpan.FromHours(2.5), TimeSpanDehumanizer.Dehumanize("2h 30m"));
            Assert.Equal(TimeSpan.FromDays(8), TimeSpanDehumanizer.Dehumanize("1 week 1 day"));
            // A bare whole number is read as minutes, but a bare decimal gives zero.
            Assert.Equal(TimeSpan.FromMinutes(90), TimeSpanDehumanizer.Dehumanize("90"));
            Assert.Equal(TimeSpan.Zero, TimeSpanDehumanizer.Dehumanize("1.5"));

            // A decimal point is read as one under a culture whose decimal separator is a comma.
            var culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal(TimeSpan.FromHours(1.5), TimeSpanDehumanizer.Dehumanize("1.5h"));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void EpochFromDateTime_OfALocalTimeIsItsUtcSeconds()
        {
            var tz = Environment.GetEnvironmentVariable("TZ");
            try
            {
                Environment.SetEnvironmentVariable("TZ", "America/New_York");
                // ClearCachedData makes TimeZoneInfo.Local read the zone again after TZ changes;
                // it is called again after TZ is restored so later tests don't keep the New York
                // zone.
                TimeZoneInfo.ClearCachedData();
                // 19:00 in New York on 1 January 1970 is midnight UTC on the 2nd.
                Assert.Equal(86400, new DateTime(1970, 1, 1, 19, 0, 0, DateTimeKind.Local).EpochFromDateTime());
                Assert.Equal(86400, new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc).EpochFromDateTime());
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", tz);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void DirtyTracking_OfALog()
        {
            var log = new TestLog { FreeChlorine = 3, LogTimestamp = new DateTime(2026, 6, 1, 10, 0, 0) };
            // A new log counts as dirty until CaptureDirtyState records its values.
            Assert.True(log.GetIsDirty());

            log.CaptureDirtyState();
            Assert.False(log.GetIsDirty());

            log.FreeChlorine = 3.005;
            log.LogTimestamp = log.LogTimestamp.AddSeconds(59);
            // A free chlorine change of 0.005 and a timestamp shift of 59 seconds both count as
            // unchanged.
            Assert.False(log.GetIsDirty());

            log.Ph = 7.4;
            // A real pH change makes the log dirty again.
            Assert.True(log.GetIsDirty());

            var copy = log.DeepCopy();
            Assert.Equal(7.4, copy.Ph);
            // DeepCopy carries both the values and the dirty state, so the copy is dirty too.
            Assert.True(copy.GetIsDirty());
        }
    }
}
