using System.Net;
using System.Net.Sockets;
using CmcDevice;
using Velteto.NTsil.Cmep;
using Xunit;

namespace Velteto.CmcSwift.Tests.Protocol
{
    /// <summary>
    /// The real CmepClient over TcpTransportClient, against the stand-in device on loopback.
    /// </summary>
    // Every stand-in device advertises itself in the services file that the discovery tests watch.
    [Collection("CMCSWIFT_NSD_SERVICES")]
    public sealed class CmepClientTests : IDisposable
    {
        readonly DeviceServer device = new DeviceServer(0);
        readonly CmepClient client = new CmepClient(_ => { });
        readonly CancellationToken timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10)).Token;

        public CmepClientTests() => device.Start();

        public void Dispose()
        {
            client.Dispose();
            device.Dispose();
        }

        [Fact]
        public async Task Exec_sets_and_reads_device_state()
        {
            await client.Connect(IPAddress.Loopback, device.Port, cancellation: timeout);
            // Setting the aux DC needs its lock, which needs the device to accept this client.
            await client.Execute("sys:a:set(request)", timeout);
            device.AcceptAssociation();
            await client.Execute("sys:set(\"AQ==\")§sys:res:lock(2, 1)", timeout);

            var set = await client.Execute("out:aux(1):a(24.5)§out:aux(1):on", timeout);
            var read = await client.Execute("out:aux(1):a?", timeout);

            Assert.Equal((0, "§"), (set.Status, set.Result));
            Assert.Equal((0, "on,24.5;"), (read.Status, read.Result));
        }

        [Fact]
        public async Task A_connect_cancelled_while_waiting_for_the_hello_reply_leaves_the_client_free_to_connect()
        {
            // This listener accepts the connection and never answers the hello.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            using var cancel = new CancellationTokenSource(TimeSpan.FromMilliseconds(500));
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => client.Connect(IPAddress.Loopback, ((IPEndPoint)silent.LocalEndpoint).Port, cancellation: cancel.Token));
            silent.Stop();

            await client.Connect(IPAddress.Loopback, device.Port, cancellation: timeout);
            Assert.True(client.IsConnected);
        }

        [Fact]
        public async Task Refused_exec_gives_its_error_text()
        {
            await client.Connect(IPAddress.Loopback, device.Port, cancellation: timeout);

            var refused = await client.Execute("out:nothing(1)", timeout);
            // The client's error path: the low 16 bits minus 512 number the error, the device names it.
            var text = await client.Execute($"sys:text:err?({(refused.Status & 0xFFFF) - 512}, 0)", timeout);

            Assert.NotEqual(0, refused.Status);
            Assert.Equal("Unknown command.", text.Result);
        }
    }
}
