// Stand-in for platform services that the host (Android) gives MAUI and that the app's pages and e-mails need: the
// named font sizes (FontSize="Small" in XAML), the device's description (DeviceInfo) and its mail app (Email), whose
// composed messages land in an outbox, as drafts the user would see; its browser and phone dialer, which keep what
// they were asked to open; its screen (DeviceDisplay), vibrator and accelerometer, which a test runs with (the phone
// lies still). On a plain .NET build MAUI has none of them
// (NotImplementedException, NotImplementedInReferenceAssemblyException); Install() hands these stand-ins to MAUI through
// DependencyService and Essentials' SetCurrent/SetDefault, the seams a platform fills.
using System.Collections.Concurrent;
using System.Reflection;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices;

namespace MauiHost;

public static class HostEssentials
{
    private static readonly Lazy<HostEmail> email = new(() =>
    {
        var mail = new HostEmail();
        Set(typeof(Email), "SetDefault", mail);
        Set(typeof(Browser), "SetDefault", WebBrowser);
        Set(typeof(PhoneDialer), "SetDefault", Dialer);
        Set(typeof(DeviceInfo), "SetCurrent", new HostDeviceInfo());
        Set(typeof(DeviceDisplay), "SetCurrent", Display);
        Set(typeof(Vibration), "SetDefault", Vibrator);
        Set(typeof(Microsoft.Maui.Devices.Sensors.Accelerometer), "SetDefault", new HostAccelerometer());
        DependencyService.RegisterSingleton<IFontNamedSizeService>(new HostFontNamedSizes());
        return mail;
    });

    public static HostBrowser WebBrowser { get; } = new();

    public static HostPhoneDialer Dialer { get; } = new();

    public static HostDeviceDisplay Display { get; } = new();

    public static HostVibration Vibrator { get; } = new();

    /// <summary>Installs the stand-ins once and returns the mail app.</summary>
    public static HostEmail Install() => email.Value;

    private static void Set(Type type, string method, object implementation) =>
        type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!.Invoke(null, [implementation]);
}

public sealed class HostEmail : IEmail
{
    /// <summary>The composed messages, oldest first.</summary>
    public ConcurrentQueue<EmailMessage> Outbox { get; } = new();

    public bool IsComposeSupported => true;

    public Task ComposeAsync(EmailMessage? message)
    {
        Outbox.Enqueue(message ?? new EmailMessage());
        return Task.CompletedTask;
    }
}

/// <summary>
/// The phone's browser: the addresses it was asked to open, oldest first.
/// </summary>
public sealed class HostBrowser : IBrowser
{
    public ConcurrentQueue<Uri> Opened { get; } = new();

    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
    {
        Opened.Enqueue(uri);
        return Task.FromResult(true);
    }
}

/// <summary>
/// The phone's dialer: the numbers it was asked to dial, oldest first.
/// </summary>
public sealed class HostPhoneDialer : IPhoneDialer
{
    public ConcurrentQueue<string> Opened { get; } = new();

    public bool IsSupported => true;

    public void Open(string number) => Opened.Enqueue(number);
}

internal sealed class HostDeviceInfo : IDeviceInfo
{
    public string Model => "MauiHost";

    public string Manufacturer => "MauiHost";

    public string Name => Environment.MachineName;

    public string VersionString => Environment.OSVersion.VersionString;

    public Version Version => Environment.OSVersion.Version;

    public DevicePlatform Platform => DevicePlatform.Android;

    public DeviceIdiom Idiom => DeviceIdiom.Phone;

    public DeviceType DeviceType => DeviceType.Virtual;
}

/// <summary>
/// The named font sizes of an Android phone, in device-independent units.
/// </summary>
internal sealed class HostFontNamedSizes : IFontNamedSizeService
{
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10,
        NamedSize.Small => 14,
        NamedSize.Medium => 17,
        NamedSize.Large => 22,
        NamedSize.Body => 16,
        NamedSize.Header => 96,
        NamedSize.Title => 24,
        NamedSize.Subtitle => 16,
        NamedSize.Caption => 12,
        _ => 14,
    };
}

/// <summary>
/// The phone's screen: 1080 x 2340 pixels, upright; it remembers whether the app keeps it on.
/// </summary>
public sealed class HostDeviceDisplay : IDeviceDisplay
{
    public bool KeepScreenOn { get; set; }

    public DisplayInfo MainDisplayInfo { get; } = new(1080, 2340, 2.75, DisplayOrientation.Portrait, DisplayRotation.Rotation0);

    public event EventHandler<DisplayInfoChangedEventArgs>? MainDisplayInfoChanged { add { } remove { } }
}

/// <summary>
/// The vibrator: counts how often it vibrated.
/// </summary>
public sealed class HostVibration : IVibration
{
    public int Count { get; private set; }

    public bool IsSupported => true;

    public void Vibrate() => Count++;

    public void Vibrate(TimeSpan duration) => Count++;

    public void Cancel()
    {
    }
}

/// <summary>
/// The accelerometer of a phone that lies still: it reports no change while monitored.
/// </summary>
internal sealed class HostAccelerometer : Microsoft.Maui.Devices.Sensors.IAccelerometer
{
    public bool IsSupported => true;

    public bool IsMonitoring { get; private set; }

    public event EventHandler<Microsoft.Maui.Devices.Sensors.AccelerometerChangedEventArgs>? ReadingChanged { add { } remove { } }

    public event EventHandler? ShakeDetected { add { } remove { } }

    public void Start(Microsoft.Maui.Devices.Sensors.SensorSpeed sensorSpeed) => IsMonitoring = true;

    public void Stop() => IsMonitoring = false;
}
