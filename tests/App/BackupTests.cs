/*
 * Checks the Export / Import page: importing test logs from a CSV file written into the device
 * folder, and restoring a backup the app has just exported. Files are handed to the app with the
 * file action. The screens are checked for the parse error and the import results, and the CSV's
 * logs are read back from the backend's timeline list.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CydeBex.Tests.App
{
    // Export / Import: restore a backup, import test logs from CSV (issue 9: K3, K5).
    public class BackupTests
    {
        [Fact]
        public void CsvImportKeepsEveryFieldShowsTheBadLineAndCloses()
        {
            using (var session = new AppSession())
            {
                session.StartWithPool();
                var csv = Path.Combine(session.DeviceFolder, "logs.csv");
                // The header ImportFilePage shows as its example.
                File.WriteAllText(csv, "Date/Time,FC,pH,CYA,TA,CH,Temp,Vacuumed,Notes\n"
                    + "2000-02-14 8:30am,5.5,7.4,45,90,150,83,No,Notes go here\n"
                    + "2000-02-13 5:10pm,,,,,,,Yes,\n"
                    + "2000-02-12 3:45pm,abc,7.4,,90,,85,No,\n");
                session.Do("drawer");
                session.Do("tap \"Export / Import\"");
                session.Do("tap \"Import Test Logs (.csv)\"");

                Assert.Contains("Line: 4, Column: 2 · FreeChlorine has invalid value of 'abc'", session.Do("file " + csv));
                // Picks the pool the imported logs go to.
                session.Do("pick 1 Backyard");
                session.Do("tap \"Import File Now\"");
                Assert.Contains("# Export / Import", session.Do("answer OK"));

                // Keyed by log type, so ToDictionary throws if two logs share a type; three
                // entries means one test log, one note log and one maintenance log.
                var logs = ((JArray)session.Api(HttpMethod.Post, "timeline/list")["Results"]).ToDictionary(l => (string)l["type"]);
                Assert.Equal(3, logs.Count);
                Assert.Equal(5.5, (double)logs["testlog"]["freeChlorine"]);
                // The first line's 8:30am is read as 08:30 on that date.
                Assert.Equal(new DateTime(2000, 2, 14, 8, 30, 0), (DateTime)logs["testlog"]["logTimestamp"]);
                Assert.Equal("Notes go here", (string)logs["notelog"]["notes"]);
                Assert.True((bool)logs["maintlog"]["vacuumed"]);
                // The second line has only Vacuumed set, so it becomes a maintenance log at
                // 5:10pm.
                Assert.Equal(new DateTime(2000, 2, 13, 17, 10, 0), (DateTime)logs["maintlog"]["logTimestamp"]);
            }
        }

        [Fact]
        public void BackupRestoreEndsOnTheExportImportPage()
        {
            using (var session = new AppSession())
            {
                session.StartWithPool();
                session.Do("drawer");
                session.Do("tap \"Export / Import\"");
                session.Do("tap \"Export Backup\"");
                session.Do("tap \"Import Existing Backup\"");

                // Export Backup writes this file into the device's cache folder, and the same file
                // is then chosen for import; the summary shows one pool config.
                Assert.Contains("# Pool Configs:\n1", session.Do("file " + Path.Combine(session.DeviceFolder, "cache", "PoolMath-Backup.json")));
                Assert.Contains("== alert: Import Complete! ==", session.Do("tap \"Import Backup File Now\""));
                Assert.Contains("# Export / Import", session.Do("answer OK"));
            }
        }
    }
}
