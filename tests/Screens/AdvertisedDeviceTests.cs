using Android.Net.Nsd;
using CmcDevice;
using Velteto.CmcSwift.Applications.Services;
using static Velteto.CmcSwift.Tests.Screens.AppHost;

namespace Velteto.CmcSwift.Tests.Screens;

/// <summary>
/// The program's start with the stand-in device advertised (its line in the services file) and a data folder of its
/// own; the app's connection, the device and the files end with the test.
/// </summary>
public abstract class AdvertisedDeviceTests : IDisposable
{
    private readonly string dataFolder;
    private readonly string services = Path.GetTempFileName();
    protected readonly DeviceServer device = new();
    protected IServiceProvider app = null!;
    protected NavigationPage shell = null!;

    protected AdvertisedDeviceTests(string folderPrefix)
    {
        dataFolder = Directory.CreateTempSubdirectory(folderPrefix).FullName;
        Environment.SetEnvironmentVariable("CMCSWIFT_DATA", dataFolder);
        Environment.SetEnvironmentVariable(NsdManager.ServicesVariable, services);
    }

    public void Dispose()
    {
        Disconnect(app);
        device.Dispose();
        File.Delete(services);
        Directory.Delete(dataFolder, true);
    }

    protected ITestSetService TestSetService => app.GetRequiredService<ITestSetService>();

    protected IExecutionService Execution => app.GetRequiredService<IExecutionService>();
}
