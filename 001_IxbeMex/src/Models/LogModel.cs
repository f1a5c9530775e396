/*
 * Carries one log entry: a date string, message, level and module.
 */
namespace IxbeMex.Models
{
    public class LogModel
    {
        /// <summary>
        /// When omitted, the level defaults to INFO and the module to MainThread, so a plain
        /// informational entry needs only date and message.
        /// </summary>
        public LogModel(string date, string message, Enums.LogLevel logLevel = Enums.LogLevel.INFO, Enums.ModuleType moduleType = Enums.ModuleType.MainThread)
        {
            Date = date;
            Message = message;
            LogLevel = logLevel;
            ModuleType = moduleType;
        }

        public string Date { get; set; }
        public string Message { get; set; }
        public Enums.LogLevel LogLevel { get; set; }
        public Enums.ModuleType ModuleType { get; set; }
    }
}
