/*
 * Runs CMEP commands through a BluetoothTransportClient whose connect delegate opens a loopback
 * TCP socket to a BluetoothServer in front of a DeviceServer, then wraps that socket in an
 * OMBlueSession. The constructor starts the device first, then starts the Bluetooth server on it,
 * then builds the client and the transport. The session's info and close callbacks and the
 * client's close callback each complete a TaskCompletionSource, and the tests await these. Every
 * wait is bounded by one 10-second token. Dispose tears things down in the reverse order: client,
 * transport, Bluetooth server, device.
 */
using System.Net;
using System.Net.Sockets;
using CmcDevice;
using Velteto.CmcSwift.Droid.Services;
using Velteto.NTsil.Cmep;
using Velteto.WelvaVio.OMBlue;
using Xunit;

namespace Velteto.CmcSwift.Tests.Bluetooth
{
    /// <summary>
    /// CMEP through Velteto.CmcSwift.Droid's BluetoothTransportClient on Velteto.WelvaVio.OMBlue's OMBlueSession, over the stand-in device's Bluetooth side.
    /// </summary>
    // Every stand-in device advertises itself in the services file that the discovery tests watch.
    [Collection("CMCSWIFT_NSD_SERVICES")]
    public sealed class OMBlueDeviceTests : IDisposable
    {
        readonly DeviceServer device = new DeviceServer(0);
        readonly BluetoothServer bluetooth;
        readonly TcpClient socket = new TcpClient();
        /// <summary>
        /// The TrySetResult calls in the callbacks keep a second report from throwing; only the
        /// first value is kept.
        /// </summary>
        readonly TaskCompletionSource<OMBlueInfo> info = new TaskCompletionSource<OMBlueInfo>();
        readonly TaskCompletionSource<Exception> sessionClosed = new TaskCompletionSource<Exception>();
        readonly TaskCompletionSource<Exception> cmepClosed = new TaskCompletionSource<Exception>();
        readonly CmepClient client;
        readonly BluetoothTransportClient transport;
        /// <summary>
        /// The deadline starts when the test class is constructed and covers every await in a test.
        /// </summary>
        readonly CancellationToken timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10)).Token;

        public OMBlueDeviceTests()
        {
            device.Start();
            // Port 0 lets the OS choose a free port, which the connect delegate reads back through
            // bluetooth.Port.
            bluetooth = new BluetoothServer(device, 0);
            bluetooth.Start();
            client = new CmepClient(_ => { }, x => cmepClosed.TrySetResult(x));
            // The delegate runs when the client connects and passes the client's cancellation to
            // ConnectAsync. The session reads and writes through the same socket stream. "CMEP" is
            // the port name that the first test expects to find in SupportedPorts.
            transport = new BluetoothTransportClient(async cancellation =>
            {
                await socket.ConnectAsync(IPAddress.Loopback, bluetooth.Port, cancellation);
                return new OMBlueSession(socket.GetStream(), socket.GetStream(), x => info.TrySetResult(x), x => sessionClosed.TrySetResult(x));
            }, "CMEP");
        }

        public void Dispose()
        {
            client.Dispose();
            transport.Dispose();
            bluetooth.Dispose();
            device.Dispose();
        }

        [Fact]
        public async Task Exec_runs_on_the_CMEP_channel()
        {
            await client.Connect(transport, cancellation: timeout);

            var reply = await client.Execute("sys:a:name(\"Bench\")", timeout);
            var identity = await info.Task.WaitAsync(timeout);

            // The reply status 0 and the device's name being "Bench" show that the command reached
            // the device.
            Assert.Equal((0, "Bench"), (reply.Status, device.State.Name));
            Assert.Equal((device.State.Model, device.State.SerialNumber, "CMEP"), (identity.Model, identity.SerialNumber, identity.SupportedPorts.Single()));
        }

        [Fact]
        public async Task Device_closing_the_link_disconnects_the_client()
        {
            await client.Connect(transport, cancellation: timeout);

            // Disposing the server closes the link from the device's side. The session then
            // reports a non-null exception, the CMEP client reports its own close, and the
            // transport is no longer connected.
            bluetooth.Dispose();

            Assert.NotNull(await sessionClosed.Task.WaitAsync(timeout));
            await cmepClosed.Task.WaitAsync(timeout);
            Assert.False(transport.IsConnected);
        }
    }
}
