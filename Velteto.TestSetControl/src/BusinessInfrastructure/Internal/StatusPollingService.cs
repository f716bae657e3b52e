/*
 * Polls a test set on a repeating schedule through the engine's task queue. Each poll sends the
 * commands of all enabled registered polling tasks as one batch, then gives each task its own
 * slice of the responses. A one-shot timer is armed when IsEnabled is set true and is re-armed
 * only after each timer-driven poll finishes, so it does not tick on a fixed period. Registration
 * and batch building share the task list under a lock. Results are delivered without waiting, on
 * the synchronization context captured at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Velteto.TestSetControl.Foundation;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    internal class StatusPollingService : DisposableObject, IStatusPollingService
    {
        private readonly TaskScheduler scheduler;
        private readonly IEngine engine;
        private readonly List<PollingTask> pollingTasks;
        private readonly Timer timer;
        private volatile bool isEnabled;

        public StatusPollingService(IEngine engine)
        {
            // Captured here, so the service must be built on the context that should receive
            // ReportExecuted calls; with no current synchronization context this call throws.
            this.scheduler = TaskScheduler.FromCurrentSynchronizationContext();
            this.engine = engine;
            this.pollingTasks = new List<PollingTask>();
            // No due time is given, so the timer stays idle until IsEnabled is set true.
            this.timer = new Timer(this.TimerCallback);
        }

        public bool IsEnabled
        {
            get { return this.isEnabled; }
            set
            {
                this.isEnabled = value;
                if (this.isEnabled)
                {
                    // A period of -1 makes the timer fire once, and TimerCallback re-arms it.
                    // Setting false does not cancel a pending tick; the callback checks the flag
                    // instead.
                    this.timer.Change(this.engine.Options.StatusPollingDelay, -1);
                }
            }
        }

        public void RegisterTask(PollingTask pollingTask)
        {
            lock (this.pollingTasks)
            {
                // Duplicates are ignored so a task's commands are not sent twice in one batch.
                if (!this.pollingTasks.Contains(pollingTask))
                {
                    this.pollingTasks.Add(pollingTask);
                }
            }
        }

        public void DeregisterTask(PollingTask pollingTask)
        {
            lock (this.pollingTasks)
            {
                this.pollingTasks.Remove(pollingTask);
            }
        }

        public Task ExecuteNowAsync()
        {
            return this.PollStatusAsync();
        }

        /// <summary>
        /// Nothing awaits this async void method, so the catches below keep poll failures from
        /// escaping it.
        /// </summary>
        private async void TimerCallback(object state)
        {
            if (!this.IsDisposed && this.IsEnabled)
            {
                try
                {
                    await this.PollStatusAsync();
                }
                catch (TestSetDisconnectedException)
                {
                    // Ignore disconnected exception -> occurs when disconnecting while polling
                }
                catch (Exception ex)
                {
                    Log.Default.Error(ex, this.engine.TestSetId, "Status polling");
                }
            }

            // Checked again after the await because the service may have been disposed or disabled
            // during the poll; only then is the next single tick scheduled.
            if (!this.IsDisposed && this.IsEnabled)
            {
                try
                {
                    // The timer can be disposed between the check and this call, and the resulting
                    // exception is logged rather than thrown.
                    this.timer.Change(this.engine.Options.StatusPollingDelay, -1);
                }
                catch (Exception ex)
                {
                    Log.Default.Error(ex, this.engine.TestSetId, "Polling timer");
                }
            }
        }

        private async Task PollStatusAsync()
        {
            // We ignore the poll request if not engine is not online
            // There are calls in the Engine class and throughout the application 
            // that do not check this
            if (!this.engine.IsOnline)
            {
                return;
            }

            var activePollingTasks = Array.Empty<PollingTask>();
            // Create batch with all commands of all active polling tasks
            var results = await this.engine.EnqueueTask(client =>
            {
                // The snapshot is taken inside the queued work, under the lock, so changes to
                // registration apply to the next batch; descending priority sets the order of
                // commands in the batch.
                lock (this.pollingTasks)
                {
                    activePollingTasks = this.pollingTasks
                        .Where(x => x.IsEnabled)
                        .OrderByDescending(x => x.Priority)
                        .ToArray();
                }
                var commands = activePollingTasks.SelectMany(x => x.Commands).ToArray();
                var requestTimeout = this.engine.IsMobileConnection ? this.engine.Options.MobileWatchdogEngineTimeout : this.engine.Options.WatchdogEngineTimeout;
                if (commands.Any())
                {
                    // Wait longer for irigb:dec:scan
                    requestTimeout = commands.Contains("irigb:dec:scan?") ? this.engine.Options.SendReceiveTimeout : requestTimeout;
                    return client.Exec(commands, requestTimeout);
                }
                // With no enabled task a single watchdog reset is sent; activePollingTasks is
                // empty then, so its response is not handed to anyone.
                return client.Exec(new[] { "sys:watchdog:reset" }, requestTimeout);
            }).ConfigureAwait(false);

            // Assign results to the poll tasks, and notify the task that new results need to be raised
            var resultIndex = 0;
            var responses = new List<string>();
            var pollingTasksToRaise = new List<(PollingTask, IReadOnlyList<string>)>();
            // Relies on results matching the command order: if task A has 2 commands and B has 3,
            // A gets results[0..1] and B gets results[2..4].
            foreach (var activePollingTask in activePollingTasks)
            {
                for (int i = 0; i < activePollingTask.Commands.Count; i++)
                {
                    responses.Add(results[resultIndex + i]);
                }
                resultIndex += activePollingTask.Commands.Count;

                // Add outside the lock to avoid deadlocks
                pollingTasksToRaise.Add((activePollingTask, responses.ToArray()));
                // ToArray copied the responses above, so the buffer can be reused for the next
                // task.
                responses.Clear();
            }

            if (pollingTasksToRaise.Any())
            {
                // Notify observers
                // We do not want to wait until for all observers to handle the event before proceeding
                TaskHelper.NoWait(TaskHelper.Run(() =>
                {
                    foreach ((PollingTask pollingTask, IReadOnlyList<string> taskResults) in pollingTasksToRaise)
                    {
                        pollingTask.ReportExecuted(taskResults);
                    }
                }, this.scheduler), true);
            }
        }

        protected override void OnDispose(bool disposing)
        {
            if (disposing)
            {
                // Stops further ticks; a callback already running sees IsDisposed and does not
                // re-arm.
                this.timer.Dispose();
            }
            base.OnDispose(disposing);
        }
    }
}
