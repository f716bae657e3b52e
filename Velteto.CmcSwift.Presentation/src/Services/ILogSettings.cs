using System.Diagnostics;
using NLog;

namespace Velteto.CmcSwift.Presentation.Services;

/// <summary>
/// Minimum levels per NLog logger and per trace source; the app applies them at start.
/// </summary>
public interface ILogSettings
{
    IReadOnlyList<(Logger Logger, LogLevel Level)> Levels { get; }

    IReadOnlyList<(TraceSource TraceSource, LogLevel Level)> TraceSourceLevels { get; }
}
