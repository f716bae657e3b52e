/*
 * Adapts a LAP log client to ILogReader. Each notification the client receives becomes a LogEntry,
 * with its level mapped to the interface's LogLevel, and is raised through LogEntryReceived.
 * ConnectAsync passes lastCount through to either connect overload. It also hands the caller's
 * token, together with the timeout, to the cancellation it waits on. A failed connect closes the
 * inner client before the exception is rethrown.
 */
namespace Velteto.TestSetControl.NTsil.CmepAdapter
{
    using System;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using Velteto.TestSetControl.Interfaces.ITsil;
    using Velteto.NTsil.Core;
    using Velteto.NTsil.Cmep;
    using AdapterLogLevel = Velteto.TestSetControl.Interfaces.ITsil.LogLevel;

    /// <summary>
    /// Exposes a LAP client through the interface; each log entry the device sends is raised as a
    /// LogEntry. With a custom client factory the connection runs over the transport it creates.
    /// </summary>
    internal class LogReaderAdapter : DisposableObject, ILogReader
    {
        private readonly Func<TransportClient> createCustomClient;

        public LogReaderAdapter(Func<TransportClient> createCustomClient)
        {
            this.createCustomClient = createCustomClient;
            // The handler list is read for each notification, so handlers added later still get
            // entries. A notification that arrives with no handler attached is dropped.
            this.Inner = new LapClient(notification => this.LogEntryReceived?.Invoke(this, new GenericEventArgs<LogEntry>(
                new LogEntry(notification.Data.DateTime, notification.Data.Level.ToAdapter(), notification.Data.ClientId, notification.Data.Message))));
        }

        /// <summary>
        /// 底层LAP客户端
        /// </summary>
        public LapClient Inner { get; }

        public bool IsConnected => this.Inner.IsConnected;

        public event EventHandler<GenericEventArgs<LogEntry>> LogEntryReceived;

        public async Task ConnectAsync(IPAddress ipAddress, int port, int lastCount, int msecTimeout, CancellationToken cancellationToken)
        {
            using (var cancellation = CancellationHelper.CreateCancellation(msecTimeout, cancellationToken))
            {
                try
                {
                    // With a custom factory, ipAddress and port are ignored, and the factory runs
                    // again on every attempt. lastCount goes unchanged to both overloads.
                    await (this.createCustomClient != null
                        ? this.Inner.Connect(this.createCustomClient(), lastCount, cancellation.Token)
                        : this.Inner.Connect(ipAddress, port, lastCount, cancellation.Token)).ConfigureAwait(false);
                }
                catch
                {
                    // Closing on any failure, including timeout or cancellation, leaves the inner
                    // client closed before the caller sees the exception.
                    this.Inner.Close();
                    throw;
                }
            }
        }

        public void Disconnect() => this.Inner.Close();

        public async Task SetLevelAsync(AdapterLogLevel level, string applicationName, int msecTimeout)
        {
            // Only the timeout can cancel this call. The level is converted with ToNTsil before it
            // is passed on.
            using (var cancellation = CancellationHelper.CreateCancellation(msecTimeout, CancellationToken.None))
            {
                await this.Inner.SetLevel(level.ToNTsil(), applicationName, cancellation.Token).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The inner client is disposed only on the Dispose path, never from a finalizer.
        /// </summary>
        protected override void DisposeCore(bool isDisposing)
        {
            if (isDisposing)
            {
                this.Inner.Dispose();
            }
        }
    }
}
