using System.Diagnostics;

namespace Velteto.CmcSwift.Droid;

/// <summary>
/// Platform specific log provider.
/// </summary>
public static class Log
{
    /// <summary>
    /// Gets default Android log. Name is shortened because appears frequently in logging.
    /// </summary>
    public static TraceSource Default { get; } = new ("And");
}
