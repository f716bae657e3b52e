/*
 * Shared trace source named NTsil.Sam for this library's logging.
 */
using System.Diagnostics;

namespace Velteto.NTsil.Sam.Logging
{
    public static class Log
    {
        public static TraceSource Default { get; } = new TraceSource("NTsil.Sam");
    }
}
