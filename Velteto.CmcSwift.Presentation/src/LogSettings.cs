/*
 * Holds the static logging configuration. It pairs each trace source from the presentation,
 * application, domain, test-set-control and NTsil layers with an NLog level, and keeps grouped
 * default levels and a switch for the trace target.
 */
using NLog;
using System.Diagnostics;
using SysAppLog = Velteto.CmcSwift.Applications.Log;
using SysDomainLog = Velteto.CmcSwift.Domain.Log;
using TscLog = Velteto.TestSetControl.BusinessInfrastructure.Log;
using CoreLog = Velteto.NTsil.Core.Logging.Log;
using CmepLog = Velteto.NTsil.Cmep.Logging.Log;

namespace Velteto.CmcSwift.Presentation
{
    internal static class LogSettings
    {
        // tuple list that associates logsourceName with desired log level (...spcLog.Default, LogLevel.Off)
        public static readonly (TraceSource source, LogLevel logLevel)[] Levels =
        {
            (Log.Default, LogLevel.Info),
            (Log.PerfSource, LogLevel.Warn),
            (SysAppLog.Default, LogLevel.Info),
            (SysDomainLog.Default, LogLevel.Info),
            (TscLog.Default, LogLevel.Info),
            (TscLog.Connection, LogLevel.Info),
            (TscLog.CMEngine, LogLevel.Off),
            (CoreLog.Default, LogLevel.Info),
            (CmepLog.Default, LogLevel.Info)
        };

        // grouped LogLevels for ...spcLogSource (e.g. all system related LogLevels)
        public static readonly LogLevel SystemLevel = LogLevel.Info;
        public static readonly LogLevel OMBlueLevel = LogLevel.Info;

        /// <summary>
        /// Because this is static readonly, the value is fixed for the whole process, so turning
        /// the trace target on requires changing this initializer.
        /// </summary>
        public static readonly bool IsTraceTargetEnabled = false;
    }
}
