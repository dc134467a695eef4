using System;

namespace RalraRia.Logger
{
    /// <summary>
    /// Defines the logging operations and the access to the written log.
    /// </summary>
    public interface ILogger
    {
        void LogWarning(string message);
        void LogInfo(string message);
        void LogDebug(string message);
        void LogException(Exception e);

        /// <summary>
        /// Raised with the text of each new entry as it is written.
        /// </summary>
        event Action<string> LogEntryAdded;

        /// <summary>
        /// Returns up to the given number of lines read from the written log.
        /// </summary>
        string[] GetLog(int linesToRead);
        long GetLogSizeBytes();
    }
}
