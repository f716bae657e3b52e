/*
 * Binary counterpart of the command client: commands and replies are byte arrays, and connecting
 * takes no association or SSL settings.
 */
using System;
using System.Net;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.Interfaces.ITsil
{
    public interface ICmeppClient : IDisposable
    {
        bool IsConnected { get; }

        event EventHandler<GenericEventArgs<ICmeppResponse>> ResponseReceived;

        Task ConnectAsync(IPAddress ipAddress, int port, int msecTimeout);
        void Disconnect();

        Task<ICmeppResponse> ExecuteAsync(byte[] command, int msecTimeout);

        System.IO.Stream CreateStream(int fileDescriptor);
    }
}
