// Stand-in for WAF (System.Waf.Foundation): TaskHelper, ThrottledAction and TraceSourceExtensions, only the members the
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

public enum ThrottledActionMode
{
    /// <summary>The first request starts the delay; all requests within it lead to one invocation at its end.</summary>
    InvokeMaxEveryDelayTime
}

/// <summary>Throttles an action; it runs on the SynchronizationContext that created this object, if there was one.</summary>
public sealed class ThrottledAction
{
    private readonly object syncRoot = new();
    private readonly Action action;
    private readonly TimeSpan delayTime;
    private readonly SynchronizationContext? context = SynchronizationContext.Current;
    private readonly Timer timer;
    private bool isPending;

    public ThrottledAction(Action action, ThrottledActionMode mode, TimeSpan delayTime)
    {
        this.action = action ?? throw new ArgumentNullException(nameof(action));
        this.delayTime = delayTime;
        timer = new Timer(TimerCallback);
    }

    public void InvokeAccumulated()
    {
        lock (syncRoot)
        {
            if (isPending) { return; }
            isPending = true;
            timer.Change(delayTime, Timeout.InfiniteTimeSpan);
        }
    }

    public void Cancel()
    {
        lock (syncRoot)
        {
            isPending = false;
            timer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
        }
    }

    private void TimerCallback(object? state)
    {
        lock (syncRoot)
        {
            if (!isPending) { return; }
            isPending = false;
        }
        if (context is null) { action(); }
        else { context.Post(_ => action(), null); }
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
