using System.Net;
using System.Net.Sockets;

namespace Velteto.NTsil.Core.Foundation;

internal static class TcpClientHelper
{
    /// <summary>
    /// Cancellation disposes the socket, which aborts the pending connect. The resulting
    /// ObjectDisposedException is turned into a TaskCanceledException.
    /// </summary>
    public static async Task ConnectAsync(this TcpClient client, IPAddress ipAddress, int port, CancellationToken cancellation)
    {
        // cancellationToken of ConnectAsync only works meaningfully when establishing connection hangs
        // The code below is based on  https://stackoverflow.com/questions/19220957/tcpclient-connectasync-cancellation

        using var reg = cancellation.Register(() => client.Client?.Dispose());
        try
        {
            await client.ConnectAsync(ipAddress, port).ConfigureAwait(false);
        }
        catch (ObjectDisposedException) when (cancellation.IsCancellationRequested)
        {
            throw new TaskCanceledException();
        }
    }
}
