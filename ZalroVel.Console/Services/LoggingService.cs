// The head's log: time-stamped lines in a file in the data folder.
using System;
using System.IO;
using ZalroVel.Services;

namespace ZalroVel.Head.Services
{
    public class LoggingService : ILoggingService
    {
        private readonly string path;
        /// <summary>
        /// Serializes appends and reads on this instance, so a read never runs in the middle of a
        /// write from another thread.
        /// </summary>
        private readonly object gate = new object();

        public LoggingService(string dataFolder) => path = Path.Combine(dataFolder, "zalrovel.log");

        public string GetLogFilePath() => path;

        /// <summary>
        /// Appends an empty string, which only creates the data folder and, through AppendAllText,
        /// an empty log file if there is none.
        /// </summary>
        public void InitLog() => Write("");

        public void LogMessage(string message) => Write($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {message}{Environment.NewLine}");

        /// <summary>
        /// A null exception still writes a line, holding only the time stamp followed by a space.
        /// </summary>
        public void LogMessage(Exception exceptObject) => LogMessage(exceptObject?.ToString());

        public string GetLogMessages()
        {
            lock (gate) return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        private void Write(string text)
        {
            lock (gate)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.AppendAllText(path, text);
            }
        }
    }
}
