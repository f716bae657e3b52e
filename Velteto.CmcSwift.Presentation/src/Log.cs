using NLog;

namespace Velteto.CmcSwift.Presentation;

/// <summary>
/// Loggers of the presentation layer; their levels come from ILogSettings.
/// </summary>
public static class Log
{
    public static Logger Default { get; } = LogManager.GetLogger("Pres");

    /// <summary>
    /// Timings of slow UI work; only warnings and above are written by default.
    /// </summary>
    public static Logger PerfSource { get; } = LogManager.GetLogger("Perf");

    /// <summary>
    /// Records how long an operation took.
    /// </summary>
    public static void Perf(long elapsedMilliseconds, string operation)
    {
        PerfSource.Info("{0} took {1} ms", operation, elapsedMilliseconds);
    }
}
