/*
 * Implements ILogSettings as two fixed lists pairing log sources with NLog levels: one for NLog
 * loggers from the domain, core, presentation and this assembly, one for .NET TraceSource
 * instances from the test-set and NTsil libraries.
 */
using System.Diagnostics;
using NLog;
using LogLevel = NLog.LogLevel;

namespace Velteto.CmcSwift.MauiSystem;

internal sealed class LogSettings : Velteto.CmcSwift.Presentation.Services.ILogSettings
{
    /// <summary>
    /// PerfSource is the only NLog entry raised to Warn; every other logger starts at Info.
    /// </summary>
    public IReadOnlyList<(Logger Logger, LogLevel Level)> Levels { get; } =
    [
        (Domain.Log.Default, LogLevel.Info),
        (CmcSwift.Log.Default, LogLevel.Info),
        (Presentation.Log.Default, LogLevel.Info),
        (Presentation.Log.PerfSource, LogLevel.Warn),

        (Log.Default, LogLevel.Info),
        (Log.Platform, LogLevel.Info),
    ];

    /// <summary>
    /// Trace sources are paired with NLog levels rather than SourceLevels, and CMEngine is the one
    /// entry set to Off.
    /// </summary>
    public IReadOnlyList<(TraceSource TraceSource, LogLevel Level)> TraceSourceLevels { get; } =
    [
        (TestSetControl.BusinessInfrastructure.Log.Default, LogLevel.Info),
        (TestSetControl.BusinessInfrastructure.Log.Connection, LogLevel.Info),
        (TestSetControl.BusinessInfrastructure.Log.CMEngine, LogLevel.Off),

        (TestSetControl.NTsil.DnsSDAdapter.Logging.Log.Default, LogLevel.Info),
        (NTsil.Core.Logging.Log.Default, LogLevel.Info),
        (NTsil.Cmep.Logging.Log.Default, LogLevel.Info),
    ];
}
