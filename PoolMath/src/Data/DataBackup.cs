using System.Collections.Generic;
using PoolMath.OldModels;

namespace PoolMath.Data
{
    public enum BackupVersion
    {
        V1,
        V2
    }

    /// <summary>
    /// A V1 backup file, from the app's first data model. Keys are PascalCase, as BackupLoader
    /// expects.
    /// </summary>
    public class DataBackup
    {
        public List<AppConfig> Configurations { get; set; } = new List<AppConfig>();

        public List<PoolTestLog> TestLogs { get; set; } = new List<PoolTestLog>();
    }
}
