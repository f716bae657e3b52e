using System.Diagnostics;
using NLog.Config;
using NLog.Targets;
using Velteto.CmcSwift.Applications.Controllers;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Presentation.Services;
using LogLevel = NLog.LogLevel;

namespace Velteto.CmcSwift.Presentation;

/// <summary>
/// The MAUI application: shows the shell of the app controller and forwards the platform's
/// lifecycle to it.
/// </summary>
public partial class App : Application
{
    private readonly Lazy<IAppController> appController;
    private readonly SettingsService settingsService;

    public App(Lazy<IAppController> appController, ILogSettings logSettings,
        ILocalizationService localizationService, IAppInfoService appInfoService, SettingsService settingsService)
    {
        InitializeLogging(logSettings);
        localizationService.Initialize();
        // The settings are loaded here, before the controller and the services it needs read
        // them.
        appInfoService.Initialize();
        this.appController = appController;
        this.settingsService = settingsService;

        InitializeComponent();
    }

    protected override Window CreateWindow(IActivationState? activationState)
    {
        return new Window((Page)appController.Value.MainView);
    }

    /// <summary>
    /// Runs when the platform has created the first window; the start page is shown once the
    /// stored root is loaded.
    /// </summary>
    protected override async void OnStart()
    {
        base.OnStart();
        await appController.Value.OnAppCreated();
    }

    protected override void OnSleep()
    {
        base.OnSleep();
        appController.Value.Save();
        settingsService.Save();
        appController.Value.OnAppStopped();
    }

    protected override void OnResume()
    {
        base.OnResume();
        appController.Value.OnAppResumed();
    }

    /// <summary>
    /// Writes the loggers and trace sources at their configured levels into the log file; a
    /// source or logger set to Off writes nothing.
    /// </summary>
    private static void InitializeLogging(ILogSettings logSettings)
    {
        var configuration = new LoggingConfiguration();
        var file = new FileTarget("file")
        {
            FileName = AppInfoService.LogFileName,
            Layout = "${longdate} ${level:uppercase=true} ${logger} ${message} ${exception:format=tostring}",
            ArchiveAboveSize = 1_000_000,
            MaxArchiveFiles = 1,
        };

        foreach (var (logger, level) in logSettings.Levels)
        {
            AddRule(logger.Name, level);
        }

        foreach (var (source, level) in logSettings.TraceSourceLevels)
        {
            source.Switch.Level = level == LogLevel.Off ? SourceLevels.Off
                : level <= LogLevel.Debug ? SourceLevels.Verbose
                : level == LogLevel.Info ? SourceLevels.Information
                : level == LogLevel.Warn ? SourceLevels.Warning
                : SourceLevels.Error;
            // A new start replaces the listener of the one before.
            source.Listeners.Remove(source.Name);
            source.Listeners.Add(new LogTraceListener(source.Name));
            AddRule(source.Name, level);
        }

        NLog.LogManager.Configuration = configuration;

        void AddRule(string name, LogLevel level)
        {
            if (level != LogLevel.Off)
            {
                configuration.AddRule(level, LogLevel.Fatal, file, name);
            }
        }
    }

    /// <summary>
    /// Hands the events of one trace source on to the NLog logger of the same name.
    /// </summary>
    private sealed class LogTraceListener(string name) : TraceListener(name)
    {
        private readonly NLog.Logger logger = NLog.LogManager.GetLogger(name);

        public override void TraceEvent(TraceEventCache? eventCache, string source, TraceEventType eventType,
            int id, string? message)
        {
            logger.Log(ToLevel(eventType), message);
        }

        public override void TraceEvent(TraceEventCache? eventCache, string source, TraceEventType eventType,
            int id, string? format, params object?[]? args)
        {
            logger.Log(ToLevel(eventType), format, args);
        }

        public override void Write(string? message) => logger.Info(message);

        public override void WriteLine(string? message) => logger.Info(message);

        private static LogLevel ToLevel(TraceEventType eventType) => eventType switch
        {
            TraceEventType.Critical => LogLevel.Fatal,
            TraceEventType.Error => LogLevel.Error,
            TraceEventType.Warning => LogLevel.Warn,
            TraceEventType.Information => LogLevel.Info,
            _ => LogLevel.Debug,
        };
    }
}
