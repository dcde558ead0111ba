/*
 * Base class for the database tests. Its constructor deletes every .sqlite3 file under the output
 * folder, then runs FirstInitDatabase as the program's start does and points AppSetting at
 * Default. Parallel runs are off because all tests share these files and that static setting.
 */
using System;
using System.Data.SQLite;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObtaRex.Tests
{
    /// <summary>
    /// Each test starts from removed data files and lets FirstInitDatabase make them, as the
    /// program's start does.
    /// </summary>
    public abstract class DatabaseTest
    {
        protected static readonly string BaseDir = AppDomain.CurrentDomain.BaseDirectory;

        protected DatabaseTest()
        {
            // Pooled or unfinalized connections from an earlier test could keep a file open, and
            // deleting it would then fail.
            SQLiteConnection.ClearAllPools();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            foreach (var file in Directory.GetFiles(BaseDir, "*.sqlite3", SearchOption.AllDirectories))
                File.Delete(file);
            Directory.CreateDirectory(Path.Combine(BaseDir, "Databases"));
            new FirstInitDatabase();
            Models.AppSetting.DbName = "Default";
        }

        protected static string DbFile(string name)
        {
            return Path.Combine(BaseDir, "Databases\\" + name + ".sqlite3");
        }

        /// <summary>
        /// Opens its own connection and turns the first value of the result into a long, so rows
        /// can be counted without the repositories.
        /// </summary>
        protected static long Scalar(string dbName, string sql)
        {
            using (var conn = new SQLiteConnection("Data Source=" + DbFile(dbName)))
            {
                conn.Open();
                using (var cmd = new SQLiteCommand(sql, conn))
                    return Convert.ToInt64(cmd.ExecuteScalar());
            }
        }
    }
}
