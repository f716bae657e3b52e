/*
 * Carries a transport connection over a Bluetooth OMBlue session. Connect gets a session from the
 * supplied factory, connects it and opens the channel named by PortName, and GetStream returns
 * that channel's stream. The channel field holds the connection state: Connect sets it and the
 * disconnect callback clears it. Disposing the client disposes the session.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using System.Waf.Foundation;
using Velteto.NTsil.Core;
using Velteto.WelvaVio.OMBlue;

namespace Velteto.CmcSwift.Droid.Services
{
    public class BluetoothTransportClient : TransportClient
    {
        private readonly Func<CancellationToken, Task<OMBlueSession>> getSession;
        private OMBlueSession? session;
        private OMBlueChannel? channel;

        public BluetoothTransportClient(Func<CancellationToken, Task<OMBlueSession>> getSession, string portName)
        {
            this.getSession = getSession;
            PortName = portName;
        }

        public override bool IsConnected => this.channel is not null;
        public string PortName { get; }

        public override async Task Connect(CancellationToken cancellation)
        {
            var session = await this.getSession(cancellation).ConfigureAwait(false);
            this.session = session;
            await session.Connect(cancellation).ConfigureAwait(false);
            var channel = await session.ConnectChannel(this.PortName, this.ChannelDisconnected, cancellation).ConfigureAwait(false);

            // Stores the channel only if none is set, so a second successful Connect throws.
            if (Interlocked.CompareExchange(ref this.channel, channel, null) != null)
            {
                throw new InvalidOperationException("Already connected");
            }
        }

        public override System.IO.Stream GetStream() => this.channel?.Stream ?? throw new InvalidOperationException("Not connected");

        protected override void OnDispose(bool isDisposing)
        {
            this.session?.Dispose();
            base.OnDispose(isDisposing);
        }

        private void ChannelDisconnected(OMBlueChannel channel)
        {
            // Clears the field only if it still holds this channel, so a callback from an older
            // channel cannot clear a newer one.
            Interlocked.CompareExchange(ref this.channel, null, channel);
            Log.Default.Trace("BL ChannelDisconnected");
        }
    }
}
