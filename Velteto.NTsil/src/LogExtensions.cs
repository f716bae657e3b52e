/*
 * Adds level helpers to TraceSource: each checks the source's switch for its event type before
 * calling TraceEvent with event id 0, so disabled levels skip the call entirely. Trace maps to
 * Verbose, Info to Information, Warn to Warning and Error to Error.
 */
using System.Diagnostics;
using System.Globalization;
using Velteto.NTsil.Core.Logging;

namespace Velteto.NTsil;

internal static class LogExtensions
{
    public static bool IsTraceEnabled(this TraceSource traceSource)
    {
        return traceSource.Switch.ShouldTrace(TraceEventType.Verbose);
    }

    public static bool IsInfoEnabled(this TraceSource traceSource)
    {
        return traceSource.Switch.ShouldTrace(TraceEventType.Information);
    }

    public static bool IsWarnEnabled(this TraceSource traceSource)
    {
        return traceSource.Switch.ShouldTrace(TraceEventType.Warning);
    }

    public static bool IsErrorEnabled(this TraceSource traceSource)
    {
        return traceSource.Switch.ShouldTrace(TraceEventType.Error);
    }

    public static void Trace(this TraceSource traceSource, string message)
    {
        if (traceSource.IsTraceEnabled())
        {
            // The single-string overloads pass the message through as one argument, with no format
            // string or arguments.
            traceSource.TraceEvent(TraceEventType.Verbose, 0, message);
        }
    }

    public static void Trace(this TraceSource traceSource, string format, params object[] arguments)
    {
        if (traceSource.IsTraceEnabled())
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, format, arguments);
        }
    }

    public static void Info(this TraceSource traceSource, string message)
    {
        if (traceSource.IsInfoEnabled())
        {
            traceSource.TraceEvent(TraceEventType.Information, 0, message);
        }
    }

    public static void Info(this TraceSource traceSource, string format, params object[] arguments)
    {
        if (traceSource.IsInfoEnabled())
        {
            traceSource.TraceEvent(TraceEventType.Information, 0, format, arguments);
        }
    }

    public static void Warn(this TraceSource traceSource, string message)
    {
        if (traceSource.IsWarnEnabled())
        {
            traceSource.TraceEvent(TraceEventType.Warning, 0, message);
        }
    }

    public static void Warn(this TraceSource traceSource, string format, params object[] arguments)
    {
        if (traceSource.IsWarnEnabled())
        {
            traceSource.TraceEvent(TraceEventType.Warning, 0, format, arguments);
        }
    }

    public static void Error(this TraceSource traceSource, Exception exception, string message)
    {
        if (traceSource.IsErrorEnabled())
        {
            // The exception's full text from ToString is appended after two spaces, so stack
            // traces land in the same event message.
            traceSource.TraceEvent(TraceEventType.Error, 0, message + "  " + exception);
        }
    }

    public static void Error(this TraceSource traceSource, Exception exception, string format, params object[] arguments)
    {
        if (traceSource.IsErrorEnabled())
        {
            // Unlike the other format overloads, this one formats the message itself with the
            // invariant culture, so numbers and dates do not depend on the current culture, then
            // appends the exception text.
            traceSource.TraceEvent(TraceEventType.Error, 0, string.Format(CultureInfo.InvariantCulture, format, arguments) + "  " + exception);
        }
    }
}
