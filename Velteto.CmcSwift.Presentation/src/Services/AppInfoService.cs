using System.Reflection;
using System.Waf.Applications.Services;
using System.Waf.Foundation;
using Velteto.CmcSwift.Applications.Properties;
using Velteto.CmcSwift.Applications.Services;

namespace Velteto.CmcSwift.Presentation.Services;

/// <summary>
/// Name and version of the app and its modes; the stored modes live in AppSettings, the others
/// last until the app ends.
/// </summary>
internal sealed class AppInfoService : Model, IAppInfoService
{
    private readonly ISettingsService settingsService;
    private AppSettings settings = null!;
    private bool useAutoAssociate;
    private bool showAllAnalogOutputEvents;
    private bool disableBinaryInputEventsLimit;

    public AppInfoService(ISettingsService settingsService)
    {
        this.settingsService = settingsService;
        var assembly = typeof(AppInfoService).Assembly;
        Version = assembly.GetName().Version ?? new Version(1, 0);
        VersionString = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
            ?? Version.ToString();
    }

    /// <summary>
    /// The folder of the app's data (root, settings, log). The host may point it elsewhere with
    /// the CMCSWIFT_DATA environment variable; otherwise it is the platform's app data folder.
    /// </summary>
    public static string DataDirectory => Environment.GetEnvironmentVariable("CMCSWIFT_DATA") is { Length: > 0 } folder
        ? folder : FileSystem.AppDataDirectory;

    public static string LogFileName => Path.Combine(DataDirectory, "CmcSwift.log");

    public string AppName => "CMC Swift";

    public Version Version { get; }

    public string VersionString { get; }

    public bool IsDebugMode
    {
        get => settings.IsDebugMode;
        set => SetSetting(settings.IsDebugMode, value, x => settings.IsDebugMode = x);
    }

    public bool IsInternalMode
    {
        get => settings.IsInternalMode;
        set => SetSetting(settings.IsInternalMode, value, x => settings.IsInternalMode = x);
    }

    public bool IsSafetyEnabled
    {
        get => settings.IsSafetyEnabled;
        set => SetSetting(settings.IsSafetyEnabled, value, x => settings.IsSafetyEnabled = x);
    }

    /// <summary>
    /// Taking part in the customer experience improvement program switches telemetry on.
    /// </summary>
    public bool IsCeipEnabled
    {
        get => settings.IsCeipEnabled;
        set
        {
            SetSetting(settings.IsCeipEnabled, value, x => settings.IsCeipEnabled = x);
            Telemetry.IsEnabled = value;
        }
    }

    public bool UseAutoAssociate
    {
        get => useAutoAssociate;
        set => SetProperty(ref useAutoAssociate, value);
    }

    public bool ShowAllAnalogOutputEvents
    {
        get => showAllAnalogOutputEvents;
        set => SetProperty(ref showAllAnalogOutputEvents, value);
    }

    public bool DisableBinaryInputEventsLimit
    {
        get => disableBinaryInputEventsLimit;
        set => SetProperty(ref disableBinaryInputEventsLimit, value);
    }

    public void Initialize()
    {
        settings = settingsService.Get<AppSettings>();
        Telemetry.IsEnabled = settings.IsCeipEnabled;
    }

    private void SetSetting(bool oldValue, bool value, Action<bool> set, [System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
    {
        if (oldValue != value)
        {
            set(value);
            RaisePropertyChanged(propertyName!);
        }
    }
}
