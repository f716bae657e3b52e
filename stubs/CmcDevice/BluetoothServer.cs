// Stand-in for the CMC relay test set: its Bluetooth side. The real device offers a serial port over RFCOMM; this one
// listens on 127.0.0.1 (port 2300), where the Android Bluetooth stand-in (stubs/Android) connects its RFCOMM sockets,
// and speaks OMBlue there (OMBluePeer), with CMEP on the channel the app opens. It makes itself known in the devices
// file that the variable CMCSWIFT_BLUETOOTH_DEVICES names (one JSON object per line), and takes its line out again
// when it stops. Nothing is sent on any network.
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;

namespace CmcDevice
{
    public sealed class BluetoothServer : IDisposable
    {
        public const int DefaultPort = 2300;
        public const string DevicesVariable = "CMCSWIFT_BLUETOOTH_DEVICES";

        readonly DeviceServer device;
        readonly TcpListener listener;
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        string devicesFile;

        /// <param name="port">0 takes any free port; <see cref="Port"/> tells which.</param>
        public BluetoothServer(DeviceServer device, int port = DefaultPort)
        {
            this.device = device;
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        /// <summary>
        /// The devices file, or null when the setting names none (unset, or the devices themselves as text).
        /// </summary>
        public static string DevicesFile
            => Environment.GetEnvironmentVariable(DevicesVariable) is { } setting && !string.IsNullOrWhiteSpace(setting) && !setting.TrimStart().StartsWith('{')
                ? setting
                : null;

        /// <summary>
        /// The radio's address, made from the serial number: "AB123" gives 00:80:25:AB:12:30.
        /// </summary>
        public string Address
            => "00:80:25:" + string.Join(":", (device.State.SerialNumber.ToUpperInvariant() + "000000").Take(6).Chunk(2).Select(x => new string(x)));

        /// <summary>
        /// Listens, and advertises the device in the devices file that the setting names, if any.
        /// </summary>
        public void Start()
        {
            listener.Start();
            _ = AcceptLoop();
            devicesFile = DevicesFile;
            if (devicesFile != null)
            {
                Advertisement.Write(devicesFile, Advertisement.Name(device.State), Entry());
            }
        }

        public void Dispose()
        {
            if (devicesFile != null && !cancel.IsCancellationRequested)
            {
                Advertisement.Write(devicesFile, Advertisement.Name(device.State), null);
            }
            cancel.Cancel();
            listener.Stop();
        }

        string Entry() => new JsonObject
        {
            ["name"] = Advertisement.Name(device.State),
            ["address"] = Address,
            ["host"] = "127.0.0.1",
            ["port"] = Port,
            ["bonded"] = false,
        }.ToJsonString();

        async Task AcceptLoop()
        {
            try
            {
                while (true)
                {
                    var client = await listener.AcceptTcpClientAsync(cancel.Token).ConfigureAwait(false);
                    _ = new OMBluePeer(device, client.GetStream()).Run(cancel.Token);
                }
            }
            catch (Exception ex) when (ex is OperationCanceledException or ObjectDisposedException or SocketException)
            {
            }
        }
    }
}
