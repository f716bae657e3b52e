/*
 * Converts log levels in both directions between the adapter interface enum and the library enum,
 * one case per level. It throws for any value that has no matching case.
 */
namespace Velteto.TestSetControl.NTsil.CmepAdapter
{
    using System;
    using Velteto.TestSetControl.Interfaces.ITsil;
    using AdapterLogLevel = Velteto.TestSetControl.Interfaces.ITsil.LogLevel;
    using NTsilLogLevel = Velteto.NTsil.Cmep.LapLogLevel;

    /// <summary>
    /// The two switches mirror each other over six levels, so a level added to either enum needs a
    /// case in both switches or it throws.
    /// </summary>
    internal static class LogLevelMapper
    {
        /// <summary>
        /// 将 Adapter 的日志等级转为对应的 NTsil 日志等级
        /// </summary>
        /// <param name="logLevel">Adapter 的日志等级</param>
        /// <returns>NTsil 日志等级</returns>
        public static NTsilLogLevel ToNTsil(this AdapterLogLevel logLevel)
        {
            switch (logLevel)
            {
                case AdapterLogLevel.CRIT:
                    return NTsilLogLevel.Critical;
                case AdapterLogLevel.DEBUG:
                    return NTsilLogLevel.Debug;
                case AdapterLogLevel.INFO:
                    return NTsilLogLevel.Info;
                // For example, WARN maps to Warning, and Warning.ToAdapter() gives WARN back, so a
                // round trip keeps the value.
                case AdapterLogLevel.WARN:
                    return NTsilLogLevel.Warning;
                case AdapterLogLevel.ERR:
                    return NTsilLogLevel.Error;
                case AdapterLogLevel.OFF:
                    return NTsilLogLevel.Off;
                default:
                    // Also reached by integers cast to the enum outside its named members. For
                    // such a value, ToString gives the number.
                    throw new NotSupportedException(logLevel.ToString());
            }
        }

        /// <summary>
        /// 将 NTsil 的日志等级转为对应的 Adapter 日志等级
        /// </summary>
        /// <param name="logLevel">NTsil 日志等级</param>
        /// <returns>Adapter 日志等级</returns>
        public static AdapterLogLevel ToAdapter(this NTsilLogLevel logLevel)
        {
            switch (logLevel)
            {
                case NTsilLogLevel.Critical:
                    return AdapterLogLevel.CRIT;
                case NTsilLogLevel.Debug:
                    return AdapterLogLevel.DEBUG;
                case NTsilLogLevel.Info:
                    return AdapterLogLevel.INFO;
                case NTsilLogLevel.Warning:
                    return AdapterLogLevel.WARN;
                case NTsilLogLevel.Error:
                    return AdapterLogLevel.ERR;
                case NTsilLogLevel.Off:
                    return AdapterLogLevel.OFF;
                default:
                    // Any library level not listed here throws rather than being mapped to a
                    // nearest level.
                    throw new NotSupportedException(logLevel.ToString());
            }
        }
    }
}
