/*
 * Three shared TraceSource instances, each created once under a fixed name, for the level-filtered
 * helpers to write to.
 */
using System.Diagnostics;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public static class Log
    {
        public static TraceSource Default { get; } = new TraceSource("TestSetControl");

        public static TraceSource CMEngine { get; } = new TraceSource("Tsc.CMEngine");

        public static TraceSource Connection { get; } = new TraceSource("Tsc.Connection");
    }
}
