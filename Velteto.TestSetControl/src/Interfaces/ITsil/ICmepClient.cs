/*
 * Asynchronous command client that connects with host association info, SSL options and a timeout.
 * It runs text commands that return an ICmepResponse, raises an event for received responses, and
 * opens streams by file descriptor.
 */
using Velteto.NTsil.Core;
using Velteto.TestSetControl.BusinessInfrastructure;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.Interfaces.ITsil
{
    public interface ICmepClient : IDisposable
    {
        bool IsConnected { get; }

        event EventHandler<GenericEventArgs<ICmepResponse>> ResponseReceived;

        Task ConnectAsync(IPAddress ipAddress, int port, AssociationHostInfo associationHostInfo, SslClientOptions sslClientOptions, int msecTimeout, CancellationToken cancellationToken);
        void Disconnect();

        Task<ICmepResponse> ExecuteAsync(string command, int msecTimeout);

        System.IO.Stream CreateStream(int fileDescriptor);
    }
}
