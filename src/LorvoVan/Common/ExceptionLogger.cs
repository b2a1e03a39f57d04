/*
 * Records an exception or a message in the Windows Application event log under a fixed source
 * name. If writing there throws, it writes instead to a text file under local application data.
 * Before each file write, the file is cut down to the text from two days ago onward, and a
 * timestamped entry is appended. Logging failures never reach the caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Text;

namespace LorvoVan.Common
{
    public static class ExceptionLogger
    {
        /// <summary>
        /// To Append exception messages to the Application Event Log
        /// </summary>
        public static void AppendToLog(Exception excep)
        {
            try
            {
                using (var m_LogSource = new EventLog())
                {
                    m_LogSource.Source = "HPTouchSmartNotes";
                    // The entry holds the exception's type and stack trace, but not its message,
                    // at Error level.
                    m_LogSource.WriteEntry("Application Name: IXVEVO TouchSmart Notes\n Exception Type:" + excep.GetType() + "\n" + excep.StackTrace, EventLogEntryType.Error);
                }
            }
            catch (SecurityException)
            {
                // Thrown when the process lacks the rights the event log demands, for example to
                // register the source; the same details go to the text file.
                AppendInfo("Under Privileged" + Environment.NewLine + "Exception Type:" + excep.GetType() + Environment.NewLine + excep.StackTrace);
            }
            catch
            {
                // Any other event log failure also falls back to the file.
                AppendInfo("Error writing to log" + Environment.NewLine + "Exception Type:" + excep.GetType() + Environment.NewLine + excep.StackTrace);
            }
        }

        /// <summary>
        /// To Append string messages to the Application Event Log
        /// </summary>
        public static void AppendToLog(string excep)
        {
            try
            {
                using (var m_LogSource = new EventLog())
                {
                    m_LogSource.Source = "HPTouchSmartNotes";
                    // Plain messages are logged at Information level.
                    m_LogSource.WriteEntry("Application Name: IXVEVO TouchSmart Notes\n" + excep, EventLogEntryType.Information);
                }
            }
            catch (SecurityException)
            {
                AppendInfo("Under Privileged" + Environment.NewLine + excep);
            }
            catch
            {
                AppendInfo("Error writing to log" + Environment.NewLine + excep);
            }
        }

        /// <summary>
        /// Both paths are built once from the current user's local application data folder.
        /// </summary>
        private static string strLogPathName = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\TouchSmartData\Log\TouchSmartNotesLog.txt";
        private static string strDirectoryPathName = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\TouchSmartData\Log";

        /// <summary>
        /// Rewrites the whole file with the trimmed old contents plus the new entry. Every
        /// exception is swallowed.
        /// </summary>
        private static void AppendInfo(string strInfo)
        {
            try
            {
                if (!Directory.Exists(strDirectoryPathName))
                {
                    Directory.CreateDirectory(strDirectoryPathName);
                }

                var strLogContents = new StringBuilder();
                if (!File.Exists(strLogPathName))
                {
                    File.Create(strLogPathName).Dispose();
                }
                else
                {
                    var reader = new StreamReader(strLogPathName);
                    if (reader != null)
                    {
                        strLogContents.Append(reader.ReadToEnd());
                        var cut = -1;
                        // Searches the text for the date two days back, then yesterday, then
                        // today, and stops at the first one found.
                        for (var day = -2; day <= 0 && cut < 0; day++)
                        {
                            cut = strLogContents.ToString().IndexOf(DateTime.Now.AddDays(day).ToString("MM/dd/yyyy"));
                        }
                        // If none of those dates appears, all old contents are dropped.
                        if (cut < 0)
                        {
                            cut = strLogContents.Length;
                        }
                        // Everything before the first recent date is removed; a match at position
                        // 0 keeps the file whole.
                        if (cut > 0)
                        {
                            strLogContents.Remove(0, cut);
                        }
                    }
                    reader.Close();
                    reader.Dispose();
                }

                // The timestamp written here starts with the date the trim looks for, so later
                // runs can find this entry.
                strLogContents.Append(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + Environment.NewLine);
                strLogContents.Append(strInfo + Environment.NewLine);
                strLogContents.Append("---------------------------------------------------------------------------------------------------" + Environment.NewLine);
                // Replaces the file in one write rather than appending to it.
                File.WriteAllText(strLogPathName, strLogContents.ToString());

            }
            catch
            {
            }
        }
    }
}
