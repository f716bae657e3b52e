// Stand-in for WAF (System.Waf.Foundation): TaskHelper and TraceSourceExtensions, only the members the
// project calls.
using System.Diagnostics;

namespace System.Waf.Foundation;

public static class TaskHelper
{
    /// <summary>Runs the action on the given scheduler, e.g. the UI thread's.</summary>
    public static Task Run(Action action, TaskScheduler scheduler) =>
        Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.DenyChildAttach, scheduler);

    /// <summary>Leaves the task running without awaiting it; with suppressUnobservedException its failure is observed and dropped.</summary>
    public static void NoWait(Task task, bool suppressUnobservedException = false)
    {
        if (suppressUnobservedException)
        {
            task.ContinueWith(x => _ = x.Exception, CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously,
                TaskScheduler.Default);
        }
    }
}

public static class TraceSourceExtensions
{
    public static bool IsTraceEnabled(this TraceSource traceSource) => traceSource.Switch.ShouldTrace(TraceEventType.Verbose);

    public static void Trace(this TraceSource traceSource, string format, params object?[] arguments) => Write(traceSource, TraceEventType.Verbose, format, arguments);

    public static void Info(this TraceSource traceSource, string format, params object?[] arguments) => Write(traceSource, TraceEventType.Information, format, arguments);

    public static void Warn(this TraceSource traceSource, string format, params object?[] arguments) => Write(traceSource, TraceEventType.Warning, format, arguments);

    public static void Error(this TraceSource traceSource, string format, params object?[] arguments) => Write(traceSource, TraceEventType.Error, format, arguments);

    private static void Write(TraceSource traceSource, TraceEventType type, string format, object?[] arguments)
    {
        // Without arguments the text is written as it is, so braces in it need no escaping.
        if (arguments.Length == 0) { traceSource.TraceEvent(type, 0, format); }
        else { traceSource.TraceEvent(type, 0, format, arguments); }
    }
}
