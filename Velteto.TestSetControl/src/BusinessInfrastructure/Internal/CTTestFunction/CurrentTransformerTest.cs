/*
 * Drives the current transformer function of a test set. RequestAsync locks resources, subscribes
 * to CT status notifications and switches the CT on, and ReleaseAsync undoes these steps in
 * reverse. Each test method enqueues one device command through ExecuteTest. ExecuteTest completes
 * a TaskCompletionSource from progress notifications, status changes, going offline, cancellation
 * or polled over-temperature readings. The class notification handler tracks whether the CT is on
 * and forwards every status to whichever observer statusChanged holds. statusChanged only receives
 * CTStatus messages once RequestAsync has subscribed that handler.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.EngineCommands;
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.CTTestFunction
{
    internal class CurrentTransformerTest : TestSetFunctionality, ICurrentTransformerTest
    {
        private readonly ResourceEngineCommands resourceEngineCommands;

        private readonly IStatusPollingService statusPollingService;

        /// <summary>
        /// Registered for the object's lifetime but enabled only while ExecuteTest runs.
        /// </summary>
        private readonly PollingTask pollingTask;

        /// <summary>
        /// These flags record which RequestAsync steps are done, so repeated requests skip them and
        /// release undoes only those; OnOffline and the notification handler also change them.
        /// </summary>
        private volatile bool locked;

        private volatile bool subscribed;

        /// <summary>
        /// RequestAsync never sets this; it becomes true only when a notification reports Ok and
        /// Ready, and false on Stopped.
        /// </summary>
        private volatile bool on;

        /// <summary>
        /// Null except during ExecuteTest, so polls outside a test reach no handler.
        /// </summary>
        private Action<IReadOnlyList<string>> pollingExecutedAction;

        /// <summary>
        /// Holds ObserveStatusDuringTest while a test runs, a completion watcher after its result
        /// arrives, and null otherwise; swapped with Interlocked.Exchange.
        /// </summary>
        private Action<CTStatus> statusChanged;

        public CurrentTransformerTest(IEngine engine, ResourceEngineCommands resourceEngineCommands, IStatusPollingService statusPollingService)
            : base(engine)
        {
            this.resourceEngineCommands = resourceEngineCommands;
            this.statusPollingService = statusPollingService;

            // Order matters: OnPollingExecuted reads results by index 0 to 3 in this order.
            var statusPollingCommands = new[]
            {
                "sys:status?(2)",
                "sys:status?(3)",
                "sys:status?(4)",
                "sys:status?(5)",
            };

            // The lambda reads the field on every poll, so handlers attached later in ExecuteTest
            // are reached.
            pollingTask = new PollingTask(x => this.pollingExecutedAction?.Invoke(x), statusPollingCommands, 1);

            statusPollingService.RegisterTask(pollingTask);
        }

        public async Task RequestAsync()
        {
            if (!this.locked)
            {
                await this.resourceEngineCommands.LockAllResourcesAsync(this).ConfigureAwait(false);
            }

            // Set only after the lock call succeeds, so if it throws, a later call tries again.
            this.locked = true;

            if (!this.subscribed)
            {
                this.Engine.NotificationReceivedAsync += this.OnNotificationReceived;

                await this.Engine.Subscribe(NotificationType.CTStatus).ConfigureAwait(false);
            }

            this.subscribed = true;

            if (!this.on)
            {
                // Sent on every call while on is false, even repeated ones, because on only flips
                // after a Ready notification arrives.
                await this.Engine.EnqueueTask(x => x.Exec("ct:on")).ConfigureAwait(false);
            }

            await this.statusPollingService.ExecuteNowAsync().ConfigureAwait(false);

            await Task.Delay(250).ConfigureAwait(false);
        }

        /// <summary>
        /// Each flag is cleared before its awaited step, so if that step throws it is not retried
        /// and the remaining steps are skipped for this call.
        /// </summary>
        public override async Task ReleaseAsync()
        {
            if (this.on)
            {
                this.on = false;

                await this.Engine.EnqueueTask(x => x.Exec("ct:off")).ConfigureAwait(false);
            }

            if (this.subscribed)
            {
                this.subscribed = false;

                this.Engine.NotificationReceivedAsync -= this.OnNotificationReceived;

                await this.Engine.Unsubscribe(NotificationType.CTStatus).ConfigureAwait(false);
            }

            if (this.locked)
            {
                this.locked = false;

                await this.resourceEngineCommands.UnlockAllResourcesAsync(this).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Only local state is reset: no command is sent, and the handler is detached without
        /// calling Engine.Unsubscribe.
        /// </summary>
        protected override void OnOffline(EventArgs e)
        {
            base.OnOffline(e);

            this.locked = false;

            if (this.subscribed)
            {
                this.subscribed = false;

                this.Engine.NotificationReceivedAsync -= this.OnNotificationReceived;
            }

            this.on = false;
        }

        public Task<WindingResistanceResult> WindingResistanceAsync(
            double iSecRated,
            Action<int> progress,
            CancellationToken cancellation)
        {
            // The command is only wrapped here; ExecuteTest runs it after attaching its handlers,
            // so early notifications are not missed.
            return this.ExecuteTest<WindingResistanceResult>(
                () => this.Engine.EnqueueTask(
                    x => x.Exec(SC.Cmd($"ct:exec:resistance({iSecRated})"))),
                progress,
                cancellation);
        }

        public Task<BurdenResult> BurdenAsync(
            double frequency,
            double iSecRated,
            Action<int> progress,
            CancellationToken cancellation)
        {
            return this.ExecuteTest<BurdenResult>(
                () => this.Engine.EnqueueTask(
                    x => x.Exec(
                        SC.Cmd($"ct:exec:burden({frequency}, {iSecRated}, {iSecRated})"))),
                progress,
                cancellation);
        }

        public Task<RatioResult> RatioAsync(
            double frequency,
            double iSecRated,
            double iPrimRated,
            double vTest,
            Action<int> progress,
            CancellationToken cancellation)
        {
            return this.ExecuteTest<RatioResult>(
                () => this.Engine.EnqueueTask(
                    x => x.Exec(
                        SC.Cmd($"ct:exec:ratiov({frequency}, {iSecRated}, {iPrimRated}, {vTest})"))),
                progress,
                cancellation);
        }

        public Task<KneePointResult> KneePointAsync(
            double frequency,
            double iSecRated,
            double windingResistance,
            Action<int> progress,
            CancellationToken cancellation)
        {
            return this.ExecuteTest<KneePointResult>(
                () => this.Engine.EnqueueTask(
                    x => x.Exec(
                        SC.Cmd($"ct:exec:kneepoint({frequency}, {iSecRated}, {windingResistance})"))),
                progress,
                cancellation);
        }

        /// <summary>
        /// Runs one CT test and returns the result carried by a CTTestStatus&lt;T&gt; notification
        /// of this exact T. Whichever handler completes testSource first decides the outcome, and
        /// later TrySet calls are no-ops.
        /// </summary>
        private async Task<T> ExecuteTest<T>(Func<Task> coreAction, Action<int> progress, CancellationToken cancellation)
            where T : class
        {
            var testSource = new TaskCompletionSource<T>();
            var aborting = false;

            try
            {
                // From here any CTStatus notification that reaches statusChanged is judged by
                // ObserveStatusDuringTest.
                Interlocked.Exchange(ref this.statusChanged, ObserveStatusDuringTest);
                // Inside this method these names resolve to the local functions below, not the
                // class members, so the class notification handler stays attached alongside this
                // one.
                this.Engine.OfflineAsync += OnOffline;
                this.Engine.NotificationReceivedAsync += OnNotificationReceived;
                this.pollingExecutedAction += OnPollingExecuted;
                this.pollingTask.IsEnabled = true;

                // Cancellation aborts the test; the registration is disposed when this block
                // exits.
                using (cancellation.Register(() => Abort(null)))
                {
                    try
                    {
                        await coreAction().ConfigureAwait(false);
                    }
                    catch
                    {
                        // testSource may still be completed later by a handler, so its exceptions
                        // are ignored and the enqueue error is what the caller sees.
                        TaskHelper.NoWait(testSource.Task, ignoreExceptions: true);

                        throw;
                    }

                    // Completes on a progress-100 report, an error, going offline, cancellation or
                    // an over-temperature abort.
                    var result = await testSource.Task.ConfigureAwait(false);

                    var finishedSource = new TaskCompletionSource<object>();

                    // Once the result is in, the device must still report Ok and Ready before it
                    // is returned; for example State Stopped with Error Ok throws CTTestException
                    // with Internal instead.
                    Interlocked.Exchange(
                        ref this.statusChanged,
                        status =>
                        {
                            if (status.Error != CTError.Ok)
                            {
                                finishedSource.TrySetException(
                                    new CTTestException(
                                        status.Error.ToPublic(),
                                        "CTTest.StatusChanged to error: " + status.Error));
                            }
                            else if (status.State == CTState.Ready)
                            {
                                finishedSource.TrySetResult(null);
                            }
                            else
                            {
                                finishedSource.TrySetException(
                                    new CTTestException(
                                        CTTestError.Internal,
                                        "ObserveStatusAfterTest: CTTest.StatusChanged to state: " + status.State));
                            }
                        });

                    await finishedSource.Task.ConfigureAwait(false);

                    return result;
                }
            }
            finally
            {
                // Detaches in reverse order of attaching; with statusChanged nulled, later
                // CTStatus messages only update the on flag.
                this.pollingTask.IsEnabled = false;
                this.pollingExecutedAction -= OnPollingExecuted;
                this.Engine.NotificationReceivedAsync -= OnNotificationReceived;
                this.Engine.OfflineAsync -= OnOffline;
                Interlocked.Exchange(ref this.statusChanged, null);
            }

            // Async void so the cancellation callback and polling handler can call it without
            // awaiting; all exceptions are swallowed, and the finally block always completes
            // testSource, canceled for null and faulted otherwise.
            async void Abort(Exception exception)
            {
                // Set first so that Ok status changes caused by the abort do not fail the test
                // before finally completes it.
                aborting = true;

                try
                {
                    // The abort command goes out only if the CT is known to be on; Exec errors are
                    // swallowed inside the task, enqueue errors by the outer catch.
                    if (this.on)
                    {
                        await this.Engine.EnqueueTask(x =>
                        {
                            try
                            {
                                x.Exec(SC.Cmd($"ct:exec:abort"));
                            }
                            catch
                            {
                                // Ignore any error occurring as result of an abort.
                            }
                        }).ConfigureAwait(false);
                    }
                }
                catch
                {
                }
                finally
                {
                    if (exception == null)
                    {
                        testSource.TrySetCanceled(cancellation);
                    }
                    else
                    {
                        testSource.TrySetException(exception);
                    }
                }
            }

            void ObserveStatusDuringTest(CTStatus status)
            {
                // Error codes fail the test with the mapped code even while aborting.
                if (status.Error != CTError.Ok)
                {
                    testSource.TrySetException(
                        new CTTestException(
                            status.Error.ToPublic(),
                            "CTTest.StatusChanged to error: " + status.Error));
                }
                else
                {
                    // The 'aborting' check disregards the state after an abort.
                    if (!aborting)
                    {
                        // Without an abort, any Ok status change during a test is unexpected and
                        // fails it with Internal.
                        testSource.TrySetException(
                            new CTTestException(
                                CTTestError.Internal,
                                "ObserveStatusDuringTest: CTTest.StatusChanged to state: " + status.State));
                    }
                }
            }

            void OnOffline(object sender, EventArgs e)
            {
                testSource.TrySetException(new TestSetDisconnectedException("CTTest.Offline"));
            }

            void OnNotificationReceived(object sender, EngineNotificationReceivedEventArgs e)
            {
                // Only progress reports of this test's result type are handled; CTStatus messages
                // go to the class handler instead.
                if (!(e.Message is CTTestStatus<T> status))
                {
                    return;
                }

                if (status.Error != CTError.Ok)
                {
                    testSource.TrySetException(new CTTestException(status.Error.ToPublic()));
                    return;
                }

                // Progress is reported for every Ok report before the 100 check, so the caller
                // sees 100 before the result.
                progress(status.Progress);

                if (status.Progress == 100)
                {
                    // A 100 report with no result ends the test as canceled.
                    if (status.Result == null)
                    {
                        testSource.TrySetCanceled(cancellation);
                    }
                    else
                    {
                        testSource.TrySetResult(status.Result);
                    }
                }
            }

            void OnPollingExecuted(IReadOnlyList<string> results)
            {
                // Parses the first field of result i as an int; index i matches the ith status
                // command built in the constructor.
                int ParseNotificationResult(int resultIndex)
                {
                    return SC.ParseInt(SC.ParseResult(results[resultIndex])[0]);
                }

                var overload = ParseNotificationResult(0);
                var overTemperature = ParseNotificationResult(1);
                var overTemperatureUndoable = ParseNotificationResult(2);
                var overTemperatureUnrecoverable = ParseNotificationResult(3);

                // Overload and overTemperature are only logged; the test continues.
                if (overload > 0 || overTemperature > 0)
                {
                    Log.Default.Error(null, "CTTestError.Overload: Overload detected");
                }

                // Either of these aborts the test and faults it with this OverTemperature
                // exception instead of cancelling it.
                if (overTemperatureUndoable > 0 || overTemperatureUnrecoverable > 0)
                {
                    Abort(
                        new TestSetException(
                            "Over-temperature detected",
                            null,
                            EngineErrorCode.OverTemperature));
                }
            }
        }

        /// <summary>
        /// Updates on from every CTStatus and forwards it to the current observer: for example
        /// Error Timeout with State Ready leaves on unchanged, while State Stopped clears it
        /// regardless of Error.
        /// </summary>
        private void OnNotificationReceived(object sender, EngineNotificationReceivedEventArgs e)
        {
            if (!(e.Message is CTStatus status))
            {
                return;
            }

            if (status.Error == CTError.Ok && status.State == CTState.Ready)
            {
                this.on = true;
            }
            else if (status.State == CTState.Stopped)
            {
                this.on = false;
            }

            // The null-conditional reads the field once, so a concurrent exchange to null does not
            // cause a null call.
            this.statusChanged?.Invoke(status);
        }
    }
}
