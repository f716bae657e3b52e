namespace Velteto.TestSetControl.NTsil.CmepAdapter
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Threading;
    using System.Threading.Tasks;
    using Velteto.TestSetControl.BusinessInfrastructure;
    using Velteto.TestSetControl.Interfaces.ITsil;
    using Velteto.NTsil.Core;
    using Velteto.NTsil.Cmep;

    /// <summary>
    /// Exposes a CMEP text client through the interface. With a custom client factory the
    /// connection runs over the transport it creates, and the address arguments are not used.
    /// </summary>
    internal class CmepClientAdapter : DisposableObject, ICmepClient
    {
        private readonly Func<TransportClient> createCustomClient;

        public CmepClientAdapter(Func<TransportClient> createCustomClient)
        {
            this.createCustomClient = createCustomClient;
            this.Inner = new CmepClient(response => this.ResponseReceived?.Invoke(this, new GenericEventArgs<ICmepResponse>(new CmepResponseAdapter(response))));
        }

        /// <summary>
        /// 底层CMEP客户端
        /// </summary>
        public CmepClient Inner { get; }

        public bool IsConnected => this.Inner.IsConnected;

        /// <summary>
        /// Raised for the notifications that the device pushes, on the client's read loop.
        /// </summary>
        public event EventHandler<GenericEventArgs<ICmepResponse>> ResponseReceived;

        public async Task ConnectAsync(IPAddress ipAddress, int port, AssociationHostInfo associationHostInfo, SslClientOptions sslClientOptions, int msecTimeout, CancellationToken cancellationToken)
        {
            using (var cancellation = CancellationHelper.CreateCancellation(msecTimeout, cancellationToken))
            {
                try
                {
                    if (this.createCustomClient != null)
                    {
                        await this.Inner.Connect(this.createCustomClient(), associationHostInfo?.HostName, associationHostInfo?.UserName,
                            () => associationHostInfo?.MacAddresses ?? Array.Empty<PhysicalAddress>(), cancellation.Token).ConfigureAwait(false);
                    }
                    else
                    {
                        await this.Inner.Connect(ipAddress, port, sslClientOptions, associationHostInfo?.HostName, associationHostInfo?.UserName,
                            associationHostInfo?.MacAddresses, cancellation.Token).ConfigureAwait(false);
                    }
                }
                catch
                {
                    // A connect that timed out or was cancelled leaves the client open; closing it
                    // lets the next connect start afresh.
                    this.Inner.Close();
                    throw;
                }
            }
        }

        public void Disconnect() => this.Inner.Close();

        public async Task<ICmepResponse> ExecuteAsync(string command, int msecTimeout)
        {
            using (var cancellation = CancellationHelper.CreateCancellation(msecTimeout, CancellationToken.None))
            {
                return new CmepResponseAdapter(await this.Inner.Execute(command, cancellation.Token).ConfigureAwait(false));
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
