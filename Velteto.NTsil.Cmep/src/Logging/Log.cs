/*
 * Shared trace source through which both clients log traces and errors.
 */
namespace Velteto.NTsil.Cmep.Logging;
using System.Diagnostics;

public static class Log
{
    public static TraceSource Default { get; } = new TraceSource("NTsil.Cmep");
}
