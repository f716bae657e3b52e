using System;
using System.ComponentModel;
using NLog;
using Velteto.CmcSwift.Applications.Services;

namespace Velteto.CmcSwift;

/// <summary>
/// Defines extensions to the <see cref="Logger"/> class.
/// </summary>
public static class LogExtensions
{
    /// <summary>
    /// Logs an error and tracks it with the telemetry service.
    /// </summary>
    /// <param name="log">The <see cref="NLog.Logger"/> object which will log the error before it is tracked.</param>
    /// <param name="ex">The exception.</param>
    /// <param name="message">The message string to track with the following error.</param>
    public static void TrackError(this Logger log, Exception ex, [Localizable(false)] string message = null)
    {
        // A null message falls back to the exception text, so the log line is never empty of
        // context.
        message ??= ex.Message;
        // Logging happens before telemetry, so the local log still holds the error if tracking
        // throws.
        log.Error(ex, message);
        Telemetry.TrackError(ex);
    }

    /// <summary>
    /// Logs an error and tracks it with the telemetry service.
    /// </summary>
    /// <param name="log">The <see cref="NLog.Logger"/> object which will log the error before it is tracked.</param>
    /// <param name="ex">The exception to track.</param>
    /// <param name="format">The format string to track with the following error in the message. Uses the same format as in <see cref="String.Format(string,object[])"/>.</param>
    /// <param name="arguments">The format arguments.</param>
    public static void TrackError(this Logger log, Exception ex, [Localizable(false)] string format, params object[] arguments)
    {
        // The format string and arguments go to NLog unformatted; only the exception itself
        // reaches telemetry.
        log.Error(ex, format, arguments);
        Telemetry.TrackError(ex);
    }

    /// <summary>
    /// Logs an error and tracks it with the telemetry service.
    /// </summary>
    /// <param name="log">The <see cref="NLog.Logger"/> object which will log the error before it is tracked.</param>
    /// <param name="message">The message.</param>
    public static void TrackError(this Logger log, [Localizable(false)] string message)
    {
        // A message-only error is wrapped in a new exception so it takes the same log-and-track
        // path as real failures.
        log.TrackError(new InvalidOperationException(message));
    }
}
