/*
 * Checks the updater end to end by calling its Program.Main through reflection. A first run
 * happens with no update archive present and must unpack nothing. The test then builds
 * UpdateFile.zip holding NewVersion.txt, plus an executable shell script named ObtaRex.exe. A
 * second run must extract the archive into the base directory and start that script, which proves
 * the start by writing started.txt.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.IO.Compression;
using Xunit;

namespace ObtaRex.Tests
{
    public class UpdaterTests
    {
        private static void RunUpdater()
        {
            // Main is looked up as static and non-public, so a public Main would not be found and
            // Invoke would then fail on the null result.
            Type program = Assembly.Load("Updater").GetType("Updater.Program");
            program.GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new string[0] });
        }

        [Fact]
        public void UpdateIsUnpackedBesideTheProgramWhichIsThenStarted()
        {
            // The script needs sh and Unix file modes, so the test returns early and passes on
            // other systems.
            if (!OperatingSystem.IsLinux()) return;
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string zipPath = Path.Combine(dir, "UpdateFile.zip");
            string program = Path.Combine(dir, "ObtaRex.exe");
            string started = Path.Combine(dir, "started.txt");
            string unpacked = Path.Combine(dir, "NewVersion.txt");
            foreach (var file in new[] { zipPath, program, started, unpacked }) File.Delete(file);
            try
            {
                RunUpdater();
                // No archive exists yet, so nothing may be unpacked.
                Assert.False(File.Exists(unpacked));

                using (var zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
                using (var writer = new StreamWriter(zip.CreateEntry("NewVersion.txt").Open()))
                    writer.Write("2.0");
                // The program the updater restarts: a script here, standing for ObtaRex.exe.
                File.WriteAllText(program, "#!/bin/sh\necho started > \"$(dirname \"$0\")/started.txt\"\n");
                // Without the execute bit the updater could not start the script.
                File.SetUnixFileMode(program, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);

                RunUpdater();

                Assert.Equal("2.0", File.ReadAllText(unpacked));
                // The process is started asynchronously, so this waits at most 50 × 100 ms, or 5
                // seconds, for its marker file.
                for (int i = 0; i < 50 && !File.Exists(started); i++) Thread.Sleep(100);
                Assert.True(File.Exists(started));
            }
            finally
            {
                foreach (var file in new[] { zipPath, program, started, unpacked }) File.Delete(file);
            }
        }
    }
}
