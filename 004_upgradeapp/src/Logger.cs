/*
 * Keeps one append-only text log in the application's base directory. Log adds a timestamped line
 * and closes the file each time; CheckLogSize deletes the file once it passes 2,000,000 bytes;
 * GetLog returns its whole text.
 */
using System;
using System.IO;

namespace upgradeapp
{
    public static class Logger
    {
        private static readonly string logFileName = "upgradeapp.log";
        private static readonly object lockObj = new object();

        public static bool CheckLogSize()
        {
           
            // Check log file size, delete if > 2MB
            string applicationDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
            string logFilePath = Path.Combine(applicationDirectory, logFileName);

            try
            {
                
                // A missing log makes Length throw, so the result is false then too; true means
                // the file was within the limit or was deleted.
                var fileInfo = new FileInfo(logFilePath);
                if (fileInfo.Length > 2000000L)
                {
                    File.Delete(logFilePath);
                }
            } catch
            {
                return false;
            }
            return true;
               
        }
        public static void Log(string message)
        {
            string applicationDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
            string logFilePath = Path.Combine(applicationDirectory, logFileName);

            // Passing true appends, creating the file if absent; errors here are not caught and
            // reach the caller.
            using (var writer = new StreamWriter(logFilePath, true))
            {
                var logMessage = $"{DateTime.Now} - {message}";
                writer.WriteLine(logMessage);
                writer.Flush();
                writer.Close();
            }
        }

        public static string GetLog()
        {
            string applicationDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
            string logFilePath = Path.Combine(applicationDirectory, logFileName);
            string log = "";

            try
            {
                 log = File.ReadAllText(logFilePath);
            } catch (Exception e)
            {
                // The error text is returned in place of the log.
                log = e.Message;
            }
            return log;
        }
    }

}
