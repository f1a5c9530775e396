/*
 * Appends one formatted line per call to Statics.log_file and passes the same line to
 * App.LogsView, starting the file over once it grows past a size limit.
 */
using IxbeMex.Enums;
using System;
using System.IO;

namespace IxbeMex.Helpers
{
    public static class LogWriter
    {
        /// <summary>
        /// The limit is in MiB: 10 means a log over 10,485,760 bytes is deleted on the next write,
        /// and 0 turns the check off.
        /// </summary>
        public static uint maxsizelimit = 10;

        public static void WriteLog(string subOrfunctionName, LogLevel loglevel, string message, ModuleType moduleType = ModuleType.MainThread, string other1 = "")
        {
            try
            {
                if (File.Exists(Statics.log_file) & maxsizelimit != 0)
                {
                    if (new FileInfo(Statics.log_file).Length > maxsizelimit * 1024 * 1024)
                    {
                        File.Delete(Statics.log_file);
                    }
                }
                string timestamp = DateTime.Now.ToString("# dd.MM.yyyy HH:mm:ss #");
                string logMessage = $"{timestamp}  [{loglevel}]   ({moduleType})   Sub or Function name={subOrfunctionName}    Message={message}   Ex Command={other1}  ";
                File.AppendAllText(Statics.log_file, logMessage + Environment.NewLine);
                App.LogsView.LogEvent(logMessage);
            }
            catch (Exception e)
            {
                // A failure in the size check, the append or the view update goes only to the
                // console, so a line already appended stays in the file even if the view fails.
                Console.Write(e.Message);
            }
        }
    }
}
