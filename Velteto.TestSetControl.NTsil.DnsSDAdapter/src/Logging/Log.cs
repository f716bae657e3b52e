/*
 * Holds a single shared TraceSource, named Tsc.NTsil.DnsSD, for trace output.
 */
using System.Diagnostics;

namespace Velteto.TestSetControl.NTsil.DnsSDAdapter.Logging;

public static class Log
{
    public static TraceSource Default { get; } = new TraceSource("Tsc.NTsil.DnsSD");
}
