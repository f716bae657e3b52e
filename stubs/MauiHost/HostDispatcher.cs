// Stand-in for the host's main thread and the MAUI dispatcher that the platform (Android) gives it: one dedicated thread
// runs all dispatched work, in order, and has a SynchronizationContext that posts to it. Start() installs it through
// DispatcherProvider.SetCurrent, so bound values can change and code that captures SynchronizationContext.Current works.
using System.Collections.Concurrent;
using System.Diagnostics;
using Microsoft.Maui.Dispatching;

namespace MauiHost;

public sealed class HostDispatcher : IDispatcher, IDispatcherProvider
{
    private static readonly Lazy<HostDispatcher> instance = new(() => new HostDispatcher());

    private readonly BlockingCollection<Action> queue = new();
    private readonly Thread thread;

    private HostDispatcher()
    {
        SynchronizationContext = new HostSynchronizationContext(this);
        thread = new Thread(Run) { IsBackground = true, Name = "MauiHost main thread" };
        thread.Start();
    }

    /// <summary>The context that the host thread runs under.</summary>
    public SynchronizationContext SynchronizationContext { get; }

    public bool IsDispatchRequired => Thread.CurrentThread != thread;

    /// <summary>Starts the host thread once and makes it MAUI's dispatcher; later calls return the same one.</summary>
    public static HostDispatcher Start()
    {
        DispatcherProvider.SetCurrent(instance.Value);
        return instance.Value;
    }

    /// <summary>The app has one main thread, so every thread gets its dispatcher.</summary>
    public IDispatcher GetForCurrentThread() => this;

    public bool Dispatch(Action action)
    {
        ArgumentNullException.ThrowIfNull(action);
        queue.Add(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        ArgumentNullException.ThrowIfNull(action);
        _ = Task.Delay(delay).ContinueWith(_ => Dispatch(action), TaskScheduler.Default);
        return true;
    }

    public IDispatcherTimer CreateTimer() => new HostTimer(this);

    private void Run()
    {
        SynchronizationContext.SetSynchronizationContext(SynchronizationContext);
        foreach (var action in queue.GetConsumingEnumerable())
        {
            // Like a UI thread with a global handler: a failing work item is reported and the loop goes on.
            try { action(); }
            catch (Exception ex) { Trace.TraceError("Unhandled exception on the host thread: {0}", ex); }
        }
    }

    private sealed class HostSynchronizationContext(HostDispatcher dispatcher) : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object? state) => dispatcher.Dispatch(() => d(state));

        public override void Send(SendOrPostCallback d, object? state)
        {
            if (!dispatcher.IsDispatchRequired) { d(state); return; }
            dispatcher.DispatchAsync(() => d(state)).GetAwaiter().GetResult();
        }

        public override SynchronizationContext CreateCopy() => this;
    }

    private sealed class HostTimer(HostDispatcher dispatcher) : IDispatcherTimer
    {
        private Timer? timer;

        public TimeSpan Interval { get; set; }

        public bool IsRepeating { get; set; } = true;

        public bool IsRunning => timer is not null;

        public event EventHandler? Tick;

        public void Start()
        {
            Stop();
            timer = new Timer(_ => dispatcher.Dispatch(OnTick), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }

        private void OnTick()
        {
            if (!IsRunning) return;
            if (!IsRepeating) Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}
