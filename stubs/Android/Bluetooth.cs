// Stand-in for Android's Bluetooth API (Android.Bluetooth, Android.Bluetooth.LE, Java.Util.UUID), written from the
// callers. Its "radio" is a setting: the environment variable CMCSWIFT_BLUETOOTH_DEVICES holds the path of a devices
// file, or that file's content itself (text starting with '{'). The file holds one JSON object per line, one line per
// device in range:
//   {"name":"CMC356-AB123","address":"00:80:25:AB:12:30","host":"127.0.0.1","port":2300,"bonded":false}
// A bonded device is listed among the paired devices; every device is seen by a scan. An RFCOMM socket to a device
// is a TCP connection to its host and port, which must be a loopback address: nothing is sent anywhere else.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using Android.Bluetooth.LE;

namespace Android.Bluetooth
{
    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        public const string DevicesVariable = "CMCSWIFT_BLUETOOTH_DEVICES";

        private BluetoothAdapter()
        {
        }

        /// <summary>
        /// The phone's radio; this stand-in phone always has one.
        /// </summary>
        public static BluetoothAdapter? DefaultAdapter { get; } = new();

        public bool IsEnabled => true;

        public ICollection<BluetoothDevice>? BondedDevices =>
            Read()?.Where(x => x.Bonded).Select(x => x.ToDevice()).ToList() ?? [];

        public BluetoothLeScanner? BluetoothLeScanner { get; } = new();

        /// <summary>
        /// The devices in range now; null while the setting cannot be read.
        /// </summary>
        internal static List<Entry>? Read() => Setting.ReadLines<Entry>(Environment.GetEnvironmentVariable(DevicesVariable));

        internal sealed record Entry(string Name, string Address, string Host, int Port, bool Bonded)
        {
            public BluetoothDevice ToDevice() => new(Name, Address, Host, Port);
        }
    }

    public sealed class BluetoothDevice : Java.Lang.Object
    {
        private readonly string host;
        private readonly int port;

        internal BluetoothDevice(string name, string address, string host, int port)
        {
            Name = name;
            Address = address;
            this.host = host;
            this.port = port;
        }

        public string? Name { get; }

        public string? Address { get; }

        /// <summary>
        /// A socket for the serial port service of the device; it connects on ConnectAsync.
        /// </summary>
        public BluetoothSocket? CreateRfcommSocketToServiceRecord(Java.Util.UUID? uuid)
        {
            ArgumentNullException.ThrowIfNull(uuid);
            return new BluetoothSocket(host, port);
        }
    }

    public sealed class BluetoothSocket : Java.Lang.Object, IDisposable
    {
        private readonly string host;
        private readonly int port;
        private readonly TcpClient client = new();

        internal BluetoothSocket(string host, int port)
        {
            this.host = host;
            this.port = port;
        }

        public bool IsConnected => client.Connected;

        public Stream? InputStream => IsConnected ? client.GetStream() : null;

        public Stream? OutputStream => IsConnected ? client.GetStream() : null;

        public async Task ConnectAsync()
        {
            if (!IPAddress.TryParse(host, out var address) || !IPAddress.IsLoopback(address))
                throw new IOException("read failed, socket might closed or timeout: device not in range");
            try
            {
                await client.ConnectAsync(address, port).ConfigureAwait(false);
            }
            catch (SocketException ex)
            {
                throw new IOException("read failed, socket might closed or timeout", ex);
            }
        }

        public void Close() => client.Close();

        public void Dispose() => Close();
    }
}

namespace Android.Bluetooth.LE
{
    public enum ScanCallbackType
    {
        AllMatches = 1,
    }

    public enum ScanFailure
    {
        InternalError = 3,
    }

    public sealed class ScanResult : Java.Lang.Object
    {
        internal ScanResult(BluetoothDevice device)
        {
            Device = device;
        }

        public BluetoothDevice? Device { get; }
    }

    public abstract class ScanCallback : Java.Lang.Object
    {
        public virtual void OnScanResult([Android.Runtime.GeneratedEnum] ScanCallbackType callbackType, ScanResult? result)
        {
        }

        public virtual void OnScanFailed([Android.Runtime.GeneratedEnum] ScanFailure errorCode)
        {
        }
    }

    public sealed class BluetoothLeScanner : Java.Lang.Object
    {
        internal static readonly TimeSpan AdvertisingInterval = TimeSpan.FromMilliseconds(200);

        private readonly Dictionary<ScanCallback, CancellationTokenSource> scans = new();

        internal BluetoothLeScanner()
        {
        }

        /// <summary>
        /// Reports every device in range, each time it advertises, on another thread, until StopScan.
        /// </summary>
        public void StartScan(ScanCallback callback)
        {
            var cancellation = new CancellationTokenSource();
            lock (scans)
            {
                if (!scans.TryAdd(callback, cancellation))
                {
                    callback.OnScanFailed(ScanFailure.InternalError);
                    return;
                }
            }

            _ = Task.Run(() => Scan(callback, cancellation.Token));
        }

        public void StopScan(ScanCallback callback)
        {
            CancellationTokenSource? cancellation;
            lock (scans)
            {
                if (!scans.Remove(callback, out cancellation))
                    return;
            }

            cancellation.Cancel();
        }

        private static async Task Scan(ScanCallback callback, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                foreach (var entry in BluetoothAdapter.Read() ?? [])
                {
                    if (token.IsCancellationRequested)
                        break;
                    callback.OnScanResult(ScanCallbackType.AllMatches, new ScanResult(entry.ToDevice()));
                }

                await Task.Delay(AdvertisingInterval, token).ContinueWith(_ => { }, TaskScheduler.Default).ConfigureAwait(false);
            }
        }
    }
}

namespace Java.Util
{
    public sealed class UUID : Java.Lang.Object
    {
        private readonly Guid value;

        private UUID(Guid value)
        {
            this.value = value;
        }

        public static UUID FromString(string name) => new(Guid.Parse(name));

        public override string ToString() => value.ToString();
    }
}
