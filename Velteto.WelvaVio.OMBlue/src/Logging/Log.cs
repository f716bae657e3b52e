/*
 * Provides one shared trace source through which the OMBlue code writes its log output.
 */
using System.Diagnostics;
using Velteto.WelvaVio.OMBlue.Logging;

namespace Velteto.WelvaVio.OMBlue.Logging
{
    public static class Log
    {
        public static TraceSource Default { get; } = new TraceSource("WelvaVio.OMBlue");
    }
}
