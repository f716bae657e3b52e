/*
 * Level-filtered logging helpers on TraceSource. Each Trace, Info, Warn or Error overload first
 * asks the source's switch whether its level is enabled, and does nothing when it is not. The
 * TestSetId overloads prefix the message with the id's string form and "> ", then delegate to the
 * plain overloads, which repeat the level check. Error variants append the exception after two
 * spaces, so its details land in the same event.
 */
using Velteto.TestSetControl.Core;
using System;
using System.Diagnostics;
using System.Globalization;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    internal static class LogExtensions
    {
        public static bool IsTraceEnabled(this TraceSource traceSource) =>
            traceSource.Switch.ShouldTrace(TraceEventType.Verbose);

        public static bool IsInfoEnabled(this TraceSource traceSource) =>
            traceSource.Switch.ShouldTrace(TraceEventType.Information);

        public static bool IsWarnEnabled(this TraceSource traceSource) =>
            traceSource.Switch.ShouldTrace(TraceEventType.Warning);

        public static bool IsErrorEnabled(this TraceSource traceSource) =>
            traceSource.Switch.ShouldTrace(TraceEventType.Error);

        /// <summary>
        /// Passes the message as-is, so braces in it are not treated as format placeholders. Use
        /// the params overload when formatting is needed.
        /// </summary>
        public static void Trace(this TraceSource traceSource, string message)
        {
            if (IsTraceEnabled(traceSource))
            {
                traceSource.TraceEvent(TraceEventType.Verbose, 0, message);
            }
        }

        /// <summary>
        /// Formatting of format and arguments happens in the listeners, so no string is built
        /// unless the level check passes.
        /// </summary>
        public static void Trace(this TraceSource traceSource, string format, params object[] arguments)
        {
            if (IsTraceEnabled(traceSource))
            {
                traceSource.TraceEvent(TraceEventType.Verbose, 0, format, arguments);
            }
        }

        public static void Info(this TraceSource traceSource, string message)
        {
            if (IsInfoEnabled(traceSource))
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, message);
            }
        }

        public static void Info(this TraceSource traceSource, string format, params object[] arguments)
        {
            if (IsInfoEnabled(traceSource))
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, format, arguments);
            }
        }

        public static void Warn(this TraceSource traceSource, string message)
        {
            if (IsWarnEnabled(traceSource))
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, message);
            }
        }

        public static void Warn(this TraceSource traceSource, string format, params object[] arguments)
        {
            if (IsWarnEnabled(traceSource))
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, format, arguments);
            }
        }

        /// <summary>
        /// Joins the message, two spaces and exception.ToString(). For example, "Send failed" with
        /// an IOException gives "Send failed  System.IO.IOException: ...".
        /// </summary>
        public static void Error(this TraceSource traceSource, Exception exception, string message)
        {
            if (IsErrorEnabled(traceSource))
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, message + "  " + exception);
            }
        }

        /// <summary>
        /// Formats with the invariant culture here rather than in the listener, so 1.5 prints with
        /// a dot whatever the machine's culture. A placeholder without a matching argument throws
        /// FormatException at this call.
        /// </summary>
        public static void Error(this TraceSource traceSource, Exception exception, string format, params object[] arguments)
        {
            if (IsErrorEnabled(traceSource))
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, string.Format(CultureInfo.InvariantCulture, format, arguments) + "  " + exception);
            }
        }

        /// <summary>
        /// Checks the level before concatenating, so a disabled source builds no prefixed string.
        /// If the id prints as A1, the log "Ready" gives "A1&gt; Ready".
        /// </summary>
        public static void Trace(this TraceSource source, TestSetId testSetId, string log)
        {
            if (IsTraceEnabled(source))
            {
                Trace(source, testSetId + "> " + log);
            }
        }

        /// <summary>
        /// The prefix is joined into the format string before formatting, so args still bind to the
        /// placeholders in log. For example, "Step {0}" with 3 gives the prefix followed by "Step
        /// 3".
        /// </summary>
        public static void Trace(this TraceSource source, TestSetId testSetId, string log, params object[] args)
        {
            if (IsTraceEnabled(source))
            {
                Trace(source, testSetId + "> " + log, args);
            }
        }

        public static void Info(this TraceSource source, TestSetId testSetId, string log)
        {
            if (IsInfoEnabled(source))
            {
                Info(source, testSetId + "> " + log);
            }
        }

        public static void Info(this TraceSource source, TestSetId testSetId, string log, params object[] args)
        {
            if (IsInfoEnabled(source))
            {
                Info(source, testSetId + "> " + log, args);
            }
        }

        public static void Warn(this TraceSource source, TestSetId testSetId, string log)
        {
            if (IsWarnEnabled(source))
            {
                Warn(source, testSetId + "> " + log);
            }
        }

        public static void Warn(this TraceSource source, TestSetId testSetId, string log, params object[] args)
        {
            if (IsWarnEnabled(source))
            {
                Warn(source, testSetId + "> " + log, args);
            }
        }

        public static void Error(this TraceSource source, Exception exception, TestSetId testSetId, string log)
        {
            if (IsErrorEnabled(source))
            {
                Error(source, exception, testSetId + "> " + log);
            }
        }

        /// <summary>
        /// Resolves to the format overload above, so formatting here also uses the invariant
        /// culture.
        /// </summary>
        public static void Error(this TraceSource source, Exception exception, TestSetId testSetId, string log, params object[] args)
        {
            if (IsErrorEnabled(source))
            {
                Error(source, exception, testSetId + "> " + log, args);
            }
        }
    }
}
