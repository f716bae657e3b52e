/*
 * Holds the single shared TraceSource, named "NTsil.Core", that library logging writes to.
 */
using System.Diagnostics;

namespace Velteto.NTsil.Core.Logging;

public static class Log
{
    public static TraceSource Default { get; } = new TraceSource("NTsil.Core");
}
