/*
 * Checks device discovery against a services file that the NsdManager reads. The file's path goes
 * into an environment variable before the factory creates the control. Each test rewrites the file
 * to make services appear, disappear or be malformed, and polls for the control's events. Errors
 * reported by the control are collected in a list, and the tests count them.
 */
using Android.Net.Nsd;
using Velteto.TestSetControl.Interfaces.ITsil;
using IDeviceInfo = Velteto.TestSetControl.Interfaces.ITsil.IDeviceInfo;
using Velteto.TestSetControl.NTsil.DnsSDAdapter;
using Xunit;

namespace Velteto.CmcSwift.Tests.Discovery;

/// <summary>
/// Discovery through Velteto.TestSetControl.NTsil.DnsSDAdapter's DeviceControlFactory, as TestSetService creates it, with the Android NSD stand-in's
/// services file (CMCSWIFT_NSD_SERVICES) in place of the network.
/// </summary>
[Collection(NsdManager.ServicesVariable)]
public sealed class DeviceDiscoveryTests : IDisposable
{
    /// <summary>
    /// One service line. Its TXT fields supply the model, the serial, the version, the minimum
    /// client version and a friendly name. The first test expects the version to come back as
    /// "L.2.68.0007".
    /// </summary>
    private const string device = """{"name":"CMC356-AB123","type":"_velteto-engc._tcp","host":"127.0.0.1","port":2200,"txt":{"type":"CMC356-NET2","serial":"AB123","version":"2.68.0007","min_client_ver":"2.40.0000","fname":"Bench","options":""}}""";
    private static readonly TimeSpan timeout = TimeSpan.FromSeconds(5);
    private readonly string servicesFile = Path.GetTempFileName();
    private readonly List<Exception> errors = [];
    private readonly IDeviceControl control;

    public DeviceDiscoveryTests()
    {
        // This must be set before Create, so that the control reads this test's file.
        Environment.SetEnvironmentVariable(NsdManager.ServicesVariable, servicesFile);
        control = DeviceControlFactory.Create(null, errors.Add);
    }

    [Fact]
    public async Task AdvertisedDeviceIsFoundLostAndFoundAgain()
    {
        Advertise(device);
        var added = new List<IDeviceInfo>();
        control.DeviceAdded += (_, e) => added.Add(e.Value);

        Assert.Null((await control.StartDiscoveryAsync(true, false)).GeneralError);
        await WaitUntil(() => added.Count == 1);
        var info = added[0];
        Assert.Equal(("CMC356-NET2", "AB123", "L.2.68.0007", "2.40.0000", "127.0.0.1"),
            (info.Model, info.SerialNumber, info.SoftwareVersion, info.MinClientVersion, info.IpConfig.Address));

        // An empty file withdraws the service; the same info object then reports itself as not
        // available.
        Advertise("");
        await WaitUntil(() => !info.IsAvailable);

        // A device that comes back keeps its info object and is not added a second time.
        Advertise(device);
        await WaitUntil(() => info.IsAvailable);
        Assert.Single(added);
        Assert.Empty(errors);
    }

    [Fact]
    public async Task IncompleteOrUnresolvableServicesAreNotAdded()
    {
        // The first line has no serial. The second line has a host that cannot be resolved. The
        // test expects exactly one error and no added device.
        Advertise(device.Replace("\"serial\":\"AB123\",", "") + "\n"
            + device.Replace("CMC356-AB123", "CMC356-XY9").Replace("127.0.0.1", "no-address"));
        var added = new List<IDeviceInfo>();
        control.DeviceAdded += (_, e) => added.Add(e.Value);

        await control.StartDiscoveryAsync(true, false);
        await WaitUntil(() => errors.Count == 1);
        // This extra wait gives a late DeviceAdded event time to arrive before the list is
        // checked.
        await Task.Delay(500);
        Assert.Empty(added);
    }

    public void Dispose()
    {
        // Discovery is stopped before the control is disposed and the file is deleted.
        control.StopDiscovery();
        control.Dispose();
        File.Delete(servicesFile);
    }

    // Replaced whole, as the stand-in expects: a resolve that reads a half-written file fails.
    private void Advertise(string services)
    {
        File.WriteAllText(servicesFile + ".new", services);
        File.Move(servicesFile + ".new", servicesFile, true);
    }

    /// <summary>
    /// Polls every 20 ms and fails the test once 5 seconds pass without the condition holding.
    /// </summary>
    private static async Task WaitUntil(Func<bool> condition)
    {
        var end = DateTime.UtcNow + timeout;
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < end, "timed out");
            await Task.Delay(20);
        }
    }
}
