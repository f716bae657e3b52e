/*
 * Immutable log record holding a time, a level, a client id and a message, all set in the
 * constructor without checks.
 */
using System;

namespace Velteto.TestSetControl.Interfaces.ITsil
{

    /// <summary>
    /// The log entry.
    /// </summary>
    public class LogEntry
    {
        public LogEntry(DateTime dateTime, LogLevel level, int clientId, string message)
        {
            this.DateTime = dateTime;
            this.Level = level;
            this.ClientId = clientId;
            this.Message = message;
        }

        public DateTime DateTime { get; }

        public LogLevel Level { get; }

        public int ClientId { get; }

        public string Message { get; }
    }
}
