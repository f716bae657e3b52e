/*
 * Adapts a CMEPP client to ICmeppClient. Each call's millisecond timeout becomes a cancellation
 * token, and each received response is wrapped as an ICmeppResponse and raised through
 * ResponseReceived. A connect runs either over a transport from the factory or to an address. A
 * failed connect closes the inner client before the error reaches the caller. Disposing the
 * adapter disposes the inner client.
 */
namespace Velteto.TestSetControl.NTsil.CmepAdapter
{
    using System;
    using System.IO;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using Velteto.TestSetControl.Interfaces.ITsil;
    using Velteto.NTsil.Core;
    using Velteto.NTsil.Cmep;

    /// <summary>
    /// Exposes a CMEPP binary client through the interface. With a custom client factory the
    /// connection runs over the transport it creates, and the address arguments are not used.
    /// </summary>
    internal class CmeppClientAdapter : DisposableObject, ICmeppClient
    {
        private readonly Func<TransportClient> createCustomClient;

        public CmeppClientAdapter(Func<TransportClient> createCustomClient)
        {
            this.createCustomClient = createCustomClient;
            // The lambda reads ResponseReceived when a response arrives, so handlers added after
            // construction still receive it. With no handler attached, the response is dropped.
            this.Inner = new CmeppClient(response => this.ResponseReceived?.Invoke(this, new GenericEventArgs<ICmeppResponse>(new CmeppResponseAdapter(response))));
        }

        /// <summary>
        /// 底层CMEPP客户端
        /// </summary>
        public CmeppClient Inner { get; }

        public bool IsConnected => this.Inner.IsConnected;

        public event EventHandler<GenericEventArgs<ICmeppResponse>> ResponseReceived;

        public async Task ConnectAsync(IPAddress ipAddress, int port, int msecTimeout)
        {
            // Only msecTimeout bounds a connect here, because the caller has no token to cancel it
            // with.
            using (var cancellation = CancellationHelper.CreateCancellation(msecTimeout, CancellationToken.None))
            {
                try
                {
                    // The factory is called on every connect, so each attempt gets a new
                    // transport. With a factory set, ipAddress and port are ignored.
                    await (this.createCustomClient != null
                        ? this.Inner.Connect(this.createCustomClient(), null, cancellation.Token)
                        : this.Inner.Connect(ipAddress, port, null, cancellation.Token)).ConfigureAwait(false);
                }
                catch
                {
                    // This runs on any failure, timeout and cancellation included. The bare throw
                    // then rethrows the original exception with its stack intact.
                    this.Inner.Close();
                    throw;
                }
            }
        }

        public void Disconnect() => this.Inner.Close();

        public async Task<ICmeppResponse> ExecuteAsync(byte[] command, int msecTimeout)
        {
            using (var cancellation = CancellationHelper.CreateCancellation(msecTimeout, CancellationToken.None))
            {
                // The await sits inside the using block, so the cancellation source is disposed
                // only after Execute has finished or failed.
                return new CmeppResponseAdapter(await this.Inner.Execute(command, cancellation.Token).ConfigureAwait(false));
            }
        }

        public Stream CreateStream(int fileDescriptor) => this.Inner.CreateStream(fileDescriptor);

        protected override void DisposeCore(bool isDisposing)
        {
            if (isDisposing)
            {
                this.Inner.Dispose();
            }
        }
    }
}
