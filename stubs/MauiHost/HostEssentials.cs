// Stand-in for platform services that the host (Android) gives MAUI and that the app's pages and e-mails need: the
// named font sizes (FontSize="Small" in XAML), the device's description (DeviceInfo) and its mail app (Email), whose
// composed messages land in an outbox, as drafts the user would see. On a plain .NET build MAUI has none of them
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
        Set(typeof(DeviceInfo), "SetCurrent", new HostDeviceInfo());
        DependencyService.RegisterSingleton<IFontNamedSizeService>(new HostFontNamedSizes());
        return mail;
    });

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
