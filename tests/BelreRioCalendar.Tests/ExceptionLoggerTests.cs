/*
 * Checks that ExceptionLogger, when it appends, drops entries older than two days and keeps newer
 * ones. By reflection, the test points the logger's private static path fields at a fresh
 * temporary folder. It then seeds the file, calls the private AppendInfo, and restores the fields
 * afterwards.
 */
using System;
using System.IO;
using System.Reflection;
using LorvoVan.Common;
using Xunit;

namespace BelreRioCalendar.Tests
{
    public class ExceptionLoggerTests
    {
        [Fact]
        public void LogFileDropsEntriesOlderThanTwoDays()
        {
            FieldInfo logPath = typeof(ExceptionLogger).GetField("strLogPathName", BindingFlags.NonPublic | BindingFlags.Static);
            FieldInfo folderPath = typeof(ExceptionLogger).GetField("strDirectoryPathName", BindingFlags.NonPublic | BindingFlags.Static);
            object oldLogPath = logPath.GetValue(null);
            object oldFolderPath = folderPath.GetValue(null);
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string file = Path.Combine(folder, "log.txt");
            try
            {
                logPath.SetValue(null, file);
                folderPath.SetValue(null, folder);
                Directory.CreateDirectory(folder);
                // Each seeded entry is a MM/dd/yyyy HH:mm:ss timestamp line followed by its text.
                // The five-day-old entry must go and the one-day-old entry must stay.
                File.WriteAllText(file, DateTime.Now.AddDays(-5).ToString("MM/dd/yyyy HH:mm:ss") + Environment.NewLine + "old entry" + Environment.NewLine
                    + DateTime.Now.AddDays(-1).ToString("MM/dd/yyyy HH:mm:ss") + Environment.NewLine + "recent entry" + Environment.NewLine);

                typeof(ExceptionLogger).GetMethod("AppendInfo", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { "new entry" });

                string log = File.ReadAllText(file);
                Assert.DoesNotContain("old entry", log);
                Assert.Contains("recent entry", log);
                Assert.Contains("new entry", log);
            }
            finally
            {
                // The fields are static, so restoring them in finally stops a failed assertion
                // from leaving later logging aimed at the deleted folder.
                logPath.SetValue(null, oldLogPath);
                folderPath.SetValue(null, oldFolderPath);
                Directory.Delete(folder, true);
            }
        }
    }
}
