/*
 * Logging contract: start the log, write text or exceptions, read logged messages back and get the
 * log file path.
 */
using System;

namespace ZalroVel.Services
{
    public interface ILoggingService
    {
        string GetLogFilePath();

        void InitLog();

        void LogMessage(string message);

        string GetLogMessages();

        void LogMessage(Exception exceptObject);
    }
}
