using Android.Bluetooth;
using Android.Bluetooth.LE;
using System.Waf.Foundation;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Droid.Services;
using Velteto.NTsil.Core;
using Velteto.TestSetControl.NTsil.DnsSDAdapter;
using Velteto.WelvaVio.OMBlue;

namespace Velteto.CmcSwift.MauiSystem.Platforms.Android.Services;

/// <summary>
/// Finds CMC test sets over Bluetooth and hands the connected one to the test set control as an
/// external device: each of its clients gets its own RFCOMM socket with an OMBlue session, on
/// which it opens the channel of its protocol.
/// </summary>
public sealed class BluetoothService : Model, IBluetoothService, IExternalDeviceControl
{
    /// <summary>
    /// The serial port profile, which the test set offers over RFCOMM.
    /// </summary>
    private static readonly Java.Util.UUID serialPortUuid = Java.Util.UUID.FromString("00001101-0000-1000-8000-00805F9B34FB");

    private static readonly TimeSpan scanTime = TimeSpan.FromSeconds(5);

    private readonly Dictionary<String, BluetoothDevice> devices = [];
    private BluetoothDevice? connectedDevice;
    private OMBlueStats? stats;
    private Boolean useRfcomm = true;

    public BluetoothService()
    {
        CmepClientFactory = () => CreateTransportClient("CMEP");
        CmeppClientFactory = () => CreateTransportClient("CMEPP");
        LapClientFactory = () => CreateTransportClient("LAP");
    }

    public event EventHandler<DeviceFoundEventArgs>? DeviceFound;

    public event EventHandler<DeviceLostEventArgs>? DeviceLost;

    public Boolean IsSupported => BluetoothAdapter.DefaultAdapter?.IsEnabled == true;

    public Boolean IsRfcommSupported => IsSupported;

    /// <summary>
    /// The debug page's choice of RFCOMM over the phone's other Bluetooth link, offered where RFCOMM is
    /// supported. RFCOMM is the only link the code has; switched off, no connection is opened.
    /// </summary>
    public Boolean UseRfcomm
    {
        get => useRfcomm;
        set => SetProperty(ref useRfcomm, value);
    }

    /// <summary>
    /// The OMBlue counters of the last connection.
    /// </summary>
    public Object? Stats => stats;

    public Func<TransportClient> CmepClientFactory { get; }

    public Func<TransportClient> CmeppClientFactory { get; }

    public Func<TransportClient> LapClientFactory { get; }

    /// <summary>
    /// Reports the paired test sets at once, then the ones a scan finds, each once.
    /// </summary>
    public async Task Scan(Action<BluetoothTestSet> foundAction)
    {
        var adapter = BluetoothAdapter.DefaultAdapter ?? throw new InvalidOperationException("Bluetooth is not supported.");
        var found = new HashSet<String>();

        void Found(BluetoothDevice device)
        {
            if (device.Address is null || device.Name?.StartsWith("CMC", StringComparison.OrdinalIgnoreCase) != true)
                return;
            lock (found)
            {
                if (!found.Add(device.Address))
                    return;
                lock (devices)
                    devices[device.Address] = device;
            }
            foundAction(new BluetoothTestSet(device.Name, device.Address));
        }

        foreach (var device in adapter.BondedDevices ?? [])
            Found(device);

        var scanner = adapter.BluetoothLeScanner ?? throw new InvalidOperationException("Bluetooth scanning is not supported.");
        var callback = new ScanCallbackAdapter(Found);
        scanner.StartScan(callback);
        try
        {
            await Task.Delay(scanTime);
        }
        finally
        {
            scanner.StopScan(callback);
        }
    }

    /// <summary>
    /// Reads the test set's information over a first session and reports it as found; the test
    /// set control then opens its own clients through the factories.
    /// </summary>
    public async Task Connect(BluetoothTestSet testSet)
    {
        BluetoothDevice? device;
        lock (devices)
            devices.TryGetValue(testSet.Identifier, out device);
        connectedDevice = device ?? throw new InvalidOperationException($"Test set {testSet.Name} was not found by a scan.");

        var infoSource = new TaskCompletionSource<OMBlueInfo>(TaskCreationOptions.RunContinuationsAsynchronously);
        using var session = await OpenSession(infoSource.SetResult, CancellationToken.None);
        await session.Connect(CancellationToken.None);
        var info = await infoSource.Task.WaitAsync(TimeSpan.FromSeconds(10));

        DeviceFound?.Invoke(this, new DeviceFoundEventArgs(new DeviceInfoDto(
            DeviceId: testSet.Identifier,
            Model: info.Model,
            SerialNumber: info.SerialNumber,
            NicName: "Bluetooth",
            IPAddress: null!,
            MinClientVersion: info.MinClientVersion,
            SoftwareVersion: info.FirmwareVersion,
            Name: String.IsNullOrEmpty(info.FriendlyName) ? testSet.Name : info.FriendlyName,
            DeviceOptions: null)));
    }

    private TransportClient CreateTransportClient(String portName)
    {
        return new BluetoothTransportClient(cancellation => OpenSession(_ => { }, cancellation), portName);
    }

    /// <summary>
    /// Opens an RFCOMM socket to the connected test set; the session owns it and closes it with
    /// its streams. A closed session reports the test set as lost.
    /// </summary>
    private async Task<OMBlueSession> OpenSession(Action<OMBlueInfo> infoReceived, CancellationToken cancellation)
    {
        if (!UseRfcomm)
            throw new NotSupportedException("Only RFCOMM connections are supported.");
        var device = connectedDevice ?? throw new InvalidOperationException("No Bluetooth test set is connected.");
        var socket = device.CreateRfcommSocketToServiceRecord(serialPortUuid)
            ?? throw new IOException("No RFCOMM socket for " + device.Name);
        try
        {
            await socket.ConnectAsync().WaitAsync(cancellation);
        }
        catch
        {
            socket.Close();
            throw;
        }

        stats = new OMBlueStats();
        var address = device.Address!;
        return new OMBlueSession(socket.InputStream!, socket.OutputStream!, infoReceived,
            exception =>
            {
                socket.Close();
                if (exception is not null)
                {
                    Log.Platform.Warn(exception, "Bluetooth session closed");
                    DeviceLost?.Invoke(this, new DeviceLostEventArgs(address));
                }
            }, stats: stats);
    }

    private sealed class ScanCallbackAdapter(Action<BluetoothDevice> found) : ScanCallback
    {
        public override void OnScanResult(ScanCallbackType callbackType, ScanResult? result)
        {
            if (result?.Device is { } device)
                found(device);
        }
    }
}
