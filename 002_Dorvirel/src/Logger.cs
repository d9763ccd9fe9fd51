/*
 * Appends timestamped lines to one log file in the application's base directory, deletes that file
 * once it grows past 2,000,000 bytes, and reads it back whole. All three operations take the same
 * lock, so within this process a read or delete never overlaps a write.
 */
using System;
using System.IO;
using System.Linq;

namespace Dorvirel
{
    public static class Logger
    {
        private static readonly string logFileName = "NorleVio.log";
        private static readonly object lockObj = new object();

        /// <summary>
        /// Returns false if the size check or the delete throws. This includes the case where the
        /// file does not exist yet, because FileInfo.Length throws for a missing file.
        /// </summary>
        public static bool CheckLogSize()
        {
            lock (lockObj)
            {
                string appDirectory = AppDomain.CurrentDomain.BaseDirectory;
                string logFilePath = Path.Combine(appDirectory, logFileName);

                try
                {
                    FileInfo fi = new FileInfo(logFilePath);
                    // The whole file is deleted, not truncated, and the next Log call starts a new
                    // one.
                    if (fi.Length > 2000000)  // > 2MB
                        File.Delete(logFilePath);
                }
                catch
                {
                    return false;
                }

            }
            return true;
        }

        public static void Log(string message)
        {
            lock (lockObj)
            {
                string appDirectory = AppDomain.CurrentDomain.BaseDirectory;         
                string logFilePath = Path.Combine(appDirectory, logFileName);

                // Exceptions from opening or writing the file are not caught here and reach the
                // caller.
                using (StreamWriter writer = new StreamWriter(logFilePath, append: true))
                {
                    string logMessage = $"{DateTime.Now} - {message}";
                    writer.WriteLine(logMessage);
                    writer.Flush();
                    writer.Close();
                }
            }
        }

        // Method to retrieve the current log message from the log file
        public static string GetLog()
        {
            string appDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string logFilePath = Path.Combine(appDirectory, logFileName);
            string currentLogMessage = "";
            try
            {
                lock (lockObj)
                {
                    currentLogMessage = File.ReadAllText(logFilePath);
                }
            }
            catch (Exception ex)
            {
                // On failure the exception text is returned in place of the log, so callers cannot
                // tell the two apart.
                currentLogMessage = ex.Message;
            }
            return currentLogMessage;
        }
    }
}
