/*
 * Connects to a device's log, delivers entries through LogEntryReceived, and sets the log level
 * for a named application.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.Interfaces.ITsil
{
    public interface ILogReader : IDisposable
    {
        bool IsConnected { get; }

        event EventHandler<GenericEventArgs<LogEntry>> LogEntryReceived;

        Task ConnectAsync(IPAddress ipAddress, int port, int lastCount, int msecTimeout, CancellationToken cancellationToken);
        void Disconnect();

        /// <summary>
        /// The level argument ranges from OFF at 0 to DEBUG at 5.
        /// </summary>
        Task SetLevelAsync(LogLevel level, string applicationName, int msecTimeout);
    }
}
