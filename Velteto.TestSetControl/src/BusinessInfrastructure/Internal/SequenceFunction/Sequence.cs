/*
 * Builds a test set's sequence program from declaration calls, uploads it, runs it and reports its
 * progress. BeginDeclaration, Wait, the counter, loop and timer calls and EndDeclaration only
 * queue commands in the shared CommandExecution, and UploadAsync sends them. ExecuteAsync starts
 * the run and awaits a TaskCompletionSource. The status poll completes that task when the step
 * drops to zero; CancelExecution, event buffer errors, lost PTP or IRIG-B synchronization or going
 * offline can fail or cancel it instead. Uploading needs an observing event buffer, and the
 * ExecuteAsync overload must match the synchronized flag given to BeginDeclaration.
 */
using Velteto.TestSetControl.BusinessInfrastructure.Internal.EngineCommands;
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;
using Velteto.TestSetControl.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction
{
    /// <summary>
    /// Sequence functionality with generation and management of sequence commands.
    /// </summary>
    internal class Sequence : TestSetFunctionality, ISequence
    {
        /// <summary>
        /// Thread that constructed the instance; ThreadHelper.VerifyAccess is given it before each
        /// progress event is raised.
        /// </summary>
        private readonly Thread owningThread;
        private readonly IEngine engine;
        private readonly IStatusPollingService statusPollingService;
        /// <summary>
        /// Queries the sequence step and loop; it is registered once in the constructor but enabled
        /// only while ExecuteCoreAsync awaits a run.
        /// </summary>
        private readonly PollingTask pollingTask;
        private readonly CommandExecution commandExecution;
        private readonly EventBuffer eventBuffer;
        private readonly IExtendedSynchronize synchronize;
        private readonly SequenceEngineCommands sequenceEngineCommands;
        private readonly ResourceEngineCommands resourceEngineCommands;
        /// <summary>
        /// Label of the SequenceBeginCommand, kept apart from BeginLabel, which names the first
        /// wait; the generator gives it position 0 only when some wait jumps to it.
        /// </summary>
        private readonly ISequenceLabel internalFirstLabel;
        /// <summary>
        /// Set by BeginDeclaration; decides which ExecuteAsync overload is accepted and whether
        /// stored sync errors fail the run at completion; cleared when going offline.
        /// </summary>
        private bool runSynchronized;
        /// <summary>
        /// Non-null exactly while a run is active (IsRunning); it is reset to null in
        /// ExecuteCoreAsync's finally block.
        /// </summary>
        private TaskCompletionSource<object> executeTaskCompletionSource;
        private CancellationToken executeCancellationToken;
        /// <summary>
        /// Last step and loop reported, so a progress event is raised only on a change; both are
        /// reset to 0 after each run.
        /// </summary>
        private int oldStep;
        private int oldLoop;
        /// <summary>
        /// Number of outstanding RequestAsync calls; the sequencer is unlocked when it falls to
        /// zero.
        /// </summary>
        private int requestCount;
        /// <summary>
        /// Last non-None error register from the synchronization callbacks; cleared at the start
        /// and end of each run and checked when a synchronized run ends.
        /// </summary>
        private GpsPtpErrors ptpErrorRegister;
        private IrigBErrors irigBErrorRegister;
        /// <summary>
        /// Set while AnalyzeStepLoopStatus awaits its final poll, so further step-0 results in that
        /// window return early instead of completing the run a second time.
        /// </summary>
        private bool isSequenceCompleting;

        /// <summary>
        /// Supplies extra commands sent right after seq:stop when a run is cancelled; by default it
        /// supplies none.
        /// </summary>
        internal Func<IReadOnlyList<string>> AnalogOutputsCommandForSequenceCancelAsync { get; set; } = new Func<IReadOnlyList<string>>(() => Array.Empty<string>());

        public Sequence(
            IEngine engine,
            ResourceEngineCommands resourceEngineCommands,
            IStatusPollingService statusPollingService,
            CommandExecution commandExecution,
            EventBuffer eventBuffer,
            IExtendedSynchronize synchronize)
            : base(engine)
        {
            owningThread = Thread.CurrentThread;

            this.engine = engine;
            this.resourceEngineCommands = resourceEngineCommands;
            this.statusPollingService = statusPollingService;
            this.commandExecution = commandExecution;
            this.eventBuffer = eventBuffer;
            this.synchronize = synchronize;

            // The query order fixes the result order PollingTaskExecuted reads: index 0 is the
            // step and index 1 is the loop.
            this.pollingTask = new PollingTask(this.PollingTaskExecuted, new[] { "seq:status?(step)", "seq:status?(loop)" });
            this.statusPollingService.RegisterTask(this.pollingTask);

            // PTP and IRIG-B status updates feed the error registers and can cancel a running
            // sequence.
            this.synchronize.StatusUpdatePtpCallback = this.UpdatePtpErrorRegister;
            this.synchronize.StatusUpdateIrigBCallback = this.UpdateIrigBErrorRegister;

            this.internalFirstLabel = new SequenceLabel();
            this.BeginLabel = new SequenceLabel();
            this.EndLabel = new SequenceLabel();

            // The delegate passes its exception to CancelExecution, which stops the device and
            // faults a running execution with it.
            eventBuffer.InternalErrorOccurred = this.CancelExecution;
            this.sequenceEngineCommands = new SequenceEngineCommands(engine);
        }

        /// <summary>
        /// Gets the event buffer.
        /// </summary>
        public IEventBuffer EventBuffer => eventBuffer;

        /// <summary>
        /// Gets the label that represents the start of the sequence.
        /// </summary>
        public ISequenceLabel BeginLabel { get; }

        /// <summary>
        /// Gets the label that represents the end of the sequence.
        /// </summary>
        public ISequenceLabel EndLabel { get; }

        /// <summary>
        /// Gets or sets the cancel signal event buffer signal number.
        /// </summary>
        public int? CancelSignalCookie { get; set; }

        /// <summary>
        /// Gets a value indicating whether a sequence is currently running.
        /// </summary>
        private bool IsRunning => this.executeTaskCompletionSource != null;

        /// <summary>
        /// Raised with the zero-based step and the loop whenever either changes, and once more with
        /// EndLabel and 0, 0 when the run ends.
        /// </summary>
        public event EventHandler<SequenceProgressChangedEventArgs> SequenceProgressChanged;

        /// <summary>
        /// Raised by ExecuteCoreAsync after the run state is set up and before the start commands
        /// are sent.
        /// </summary>
        internal event EventHandler ExecutionStarting;

        /// <summary>
        /// Requests this instance.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public async Task RequestAsync()
        {
            Log.Default.Trace(this.engine.TestSetId, "Sequence:RequestAsync");
            // Every call locks the sequencer; the count is raised only after the lock succeeds, so
            // a failed lock leaves it unchanged.
            await this.resourceEngineCommands.LockResourcesAsync(this, new Resource(ResourceGroup.Sequencer)).ConfigureAwait(false);
            Interlocked.Increment(ref this.requestCount);
        }

        /// <summary>
        /// Releases this instance.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public override async Task ReleaseAsync()
        {
            Log.Default.Trace(this.engine.TestSetId, "Sequence:ReleaseAsync");

            // Example: after two RequestAsync calls the count is 2; the first release leaves 1 and
            // keeps the lock, and the second reaches 0 and unlocks. A count driven below zero is
            // set back to 0 and still unlocks.
            Interlocked.Decrement(ref this.requestCount);
            if (this.requestCount <= 0)
            {
                Interlocked.Exchange(ref this.requestCount, 0);
                await this.resourceEngineCommands.UnlockResourcesAsync(this, new Resource(ResourceGroup.Sequencer)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Begins the declaration.
        /// </summary>
        /// <param name="synchronizedSequence">if set to <c>true</c> [synchronized sequence].</param>
        /// <param name="additionalTriggers">The additional triggers.</param>
        /// <returns>Sequence label.</returns>
        public ISequenceLabel BeginDeclaration(bool synchronizedSequence, params BasicTrigger[] additionalTriggers)
        {
            Log.Default.Trace(this.engine.TestSetId, "Sequence:BeginDeclaration");

            // Every declaration starts with a begin block carrying the internal first label, which
            // the generator turns into seq:clr and seq:begin.
            this.commandExecution.AddCommand(new SequenceBeginCommand(this.internalFirstLabel));

            this.runSynchronized = synchronizedSequence;

            if (!this.runSynchronized)
            {
                // Without synchronization the first wait has no trigger and times out after 0.0001
                // s; with no timeout target it falls through to the next wait.
                this.commandExecution.AddCommand(new SequenceWaitCommand { Timeout = TimeSpanHelper.FromSeconds(0.0001), Label = this.BeginLabel });
            }
            else
            {
                // Only PTP and IRIG-B supply the external time that the start trigger waits for;
                // any other mode throws.
                if (this.synchronize.SynchronizationMode != SynchronizationMode.Ptp && this.synchronize.SynchronizationMode != SynchronizationMode.IrigB)
                {
                    throw new InvalidOperationException("SynchronizationMode " + this.synchronize.SynchronizationMode + " is not supported.");
                }

                // The external time trigger comes first and is ORed with the caller's triggers.
                // With no timeout the wait holds until one of them fires.
                var triggers = new List<BasicTrigger> { new ExternalTimeTrigger() };
                triggers.AddRange(additionalTriggers);
                this.commandExecution.AddCommand(new SequenceWaitCommand { Trigger = new OrTrigger(triggers.ToArray()), Label = this.BeginLabel });
            }

            // In both branches BeginLabel names this first wait.
            return this.BeginLabel;
        }

        /// <summary>
        /// Ends the declaration.
        /// </summary>
        public void EndDeclaration()
        {
            Log.Default.Trace(this.engine.TestSetId, "Sequence:EndDeclaration");

            // The generator writes seq:end for this command, followed by the value commands queued
            // directly in the list.
            this.commandExecution.AddCommand(new SequenceEndCommand(this.EndLabel));
        }

        /// <summary>
        /// Creates a label.
        /// </summary>
        /// <returns>Sequence label.</returns>
        public ISequenceLabel CreateLabel()
        {
            // A label gets a position only when a wait command carries it or jumps to it, in
            // SequenceCommandGeneration.
            return new SequenceLabel();
        }

        /// <summary>
        /// Waits the specified predefined label.
        /// </summary>
        /// <param name="predefinedLabel">The predefined label.</param>
        /// <param name="trigger">The trigger.</param>
        /// <param name="triggerTargetLabel">The trigger target label.</param>
        /// <param name="timeout">The timeout.</param>
        /// <param name="timeoutTargetLabel">The timeout target label.</param>
        /// <returns>
        /// Sequence label.
        /// </returns>
        public ISequenceLabel Wait(ISequenceLabel predefinedLabel, ITrigger trigger, ISequenceLabel triggerTargetLabel, TimeSpan? timeout, ISequenceLabel timeoutTargetLabel)
        {
            Log.Default.Trace(this.engine.TestSetId, "Sequence:Wait");

            // A null predefined label creates a new one. Passing an existing label lets earlier
            // waits jump here, but that label must not mark a second wait, because the generator
            // adds each wait label to its position table only once.
            var label = predefinedLabel ?? this.CreateLabel();
            this.commandExecution.AddCommand(new SequenceWaitCommand { Label = label, Trigger = trigger, TriggerTarget = triggerTargetLabel, Timeout = timeout, TimeoutTarget = timeoutTargetLabel });
            return label;
        }

        /// <summary>
        /// Queues the assignment into the sequence; the zero-based index 0 or 1 becomes counter 1
        /// or 2 in the device command.
        /// </summary>
        public void SetCounter(int index, int value)
        {
            CheckCounterIndex(index);
            CheckCounterValue(value);
            this.commandExecution.AddCommand(new SequenceSetCounterCommand { CounterIndex = index + 1, Value = value });
        }

        /// <summary>
        /// Unlike SetCounter, this sends the assignment straight to the device through the engine
        /// queue; e.g. index 1 and value 5 send seq:set(count(2),5).
        /// </summary>
        public Task SetCounterAsync(int index, int value)
        {
            CheckCounterIndex(index);
            CheckCounterValue(value);
            return this.engine.EnqueueTask(client =>
            {
                return client.Exec(SC.Format("seq:set(count({0}),{1})", index + 1, value));
            });
        }

        /// <summary>
        /// The offset has no range check, so negative offsets pass through.
        /// </summary>
        public void AddCounter(int index, int offsetValue)
        {
            CheckCounterIndex(index);
            this.commandExecution.AddCommand(new SequenceAddCounterValueCommand { CounterIndex = index + 1, Value = offsetValue });
        }

        /// <summary>
        /// Negative loop values throw; LoopTrigger waits compare this loop value with zero.
        /// </summary>
        public void SetLoop(int value)
        {
            CheckCounterValue(value);
            this.commandExecution.AddCommand(new SequenceSetLoopCommand { Value = value });
        }

        /// <summary>
        /// Accepts 0 to 838 seconds inclusive; the cast drops the fraction, so 2.7 s is sent as 2.
        /// </summary>
        public void SetTimer(TimeSpan value)
        {
            if (value.TotalSeconds < 0 || value.TotalSeconds > 838)
            {
                throw new ArgumentOutOfRangeException(nameof(value), "The timer value must be bigger than 0 and smaller or equal to 838.");
            }

            this.commandExecution.AddCommand(new SequenceSetTimerCommand { Value = (int)value.TotalSeconds });
        }

        public Task UploadAsync()
        {
            if (this.IsRunning)
            {
                throw new InvalidOperationException("The sequence is already running.");
            }

            // A null IsObserving counts as not observing.
            if (this.eventBuffer.IsObserving != true)
            {
                throw new InvalidOperationException("The event buffer must be started before uploading a sequence.");
            }

            Log.Default.Trace(this.engine.TestSetId, "Sequence:UploadAsync");
            // Sends every command queued by the declaration calls.
            return this.commandExecution.ExecuteAsync();
        }

        /// <summary>
        /// For declarations made without synchronization; the run starts immediately.
        /// </summary>
        public Task ExecuteAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            return this.ExecuteCoreAsync(null, cancellationToken);
        }

        /// <summary>
        /// For synchronized declarations; the start time is passed on to StartExecutionAsync.
        /// </summary>
        public Task ExecuteAsync(DateTime dateTime, CancellationToken cancellationToken = default(CancellationToken))
        {
            return this.ExecuteCoreAsync(dateTime, cancellationToken);
        }

        private async Task ExecuteCoreAsync(DateTime? dateTime, CancellationToken cancellationToken)
        {
            if (this.IsRunning)
            {
                throw new InvalidOperationException("The sequence is already running.");
            }

            if (dateTime == null)
            {
                if (this.runSynchronized)
                {
                    throw new InvalidOperationException("BeginDeclaration was called with sync parameter. Therefore, the StartExec method with the DateTime parameter must be called.");
                }

                Log.Default.Trace(this.engine.TestSetId, "Sequence:StartExecutionAsync");
            }
            else
            {
                if (!this.runSynchronized)
                {
                    throw new InvalidOperationException("BeginDeclaration was called without the sync parameter. Therefore, the StartExec method without the DateTime parameter must be called.");
                }

                if (this.synchronize.SynchronizationMode != SynchronizationMode.Ptp && this.synchronize.SynchronizationMode != SynchronizationMode.IrigB)
                {
                    throw new InvalidOperationException("The SynchronizationMode must be Ptp or IrigB. Other modes are not supported.");
                }

                Log.Default.Trace(this.engine.TestSetId, "Sequence:StartExecutionAsync(DateTime): {0}", dateTime);
            }

            // The run state is in place before ExecutionStarting fires and before the device
            // starts, so IsRunning is already true for handlers and for CancelExecution.
            this.executeCancellationToken = cancellationToken;
            var tcs = new TaskCompletionSource<object>();
            this.executeTaskCompletionSource = tcs;

            // Clears errors left from an earlier run, so only this run's synchronization errors
            // can fail it.
            this.ptpErrorRegister = GpsPtpErrors.None;
            this.irigBErrorRegister = IrigBErrors.None;

            this.OnExecutionStarting(EventArgs.Empty);

            // Create sequence command strings and upload and start execution
            try
            {
                // If starting throws, the finally block below still resets all run state.
                await this.sequenceEngineCommands.StartExecutionAsync(dateTime).ConfigureAwait(false);

                // Registered only after the device has started and disposed when the run ends; a
                // token that is already cancelled triggers CancelExecution at once.
                using (cancellationToken.Register(() => this.CancelExecution()))
                {
                    // Polling starts only now; a step of 0 or less in its results ends the run.
                    this.pollingTask.IsEnabled = true;
                    // Completed by AnalyzeStepLoopStatus, CancelExecution or OnOffline.
                    await tcs.Task.ConfigureAwait(false);
                }
            }
            finally
            {
                tcs.Task.NoWait();

                // Reset so the next run starts with polling off and IsRunning false, and so its
                // first step is reported even if it equals this run's last step.
                this.pollingTask.IsEnabled = false;
                this.executeTaskCompletionSource = null;
                this.ptpErrorRegister = GpsPtpErrors.None;
                this.irigBErrorRegister = IrigBErrors.None;
                this.oldStep = 0;
                this.oldLoop = 0;
            }
        }

        /// <summary>
        /// Cancels all sequence execution.
        /// </summary>
        private async void CancelExecution(TestSetExceptionBase exception = null)
        {
            // Does nothing when no run is active.
            if (this.IsRunning)
            {
                Log.Default.Trace(this.engine.TestSetId, "Sequence:CancelExecution");

                // An error faults the awaited task before the stop is sent, so ExecuteAsync ends
                // with that error without waiting for the device.
                if (exception != null)
                {
                    this.executeTaskCompletionSource?.TrySetException(exception);
                }

                // seq:stop goes first, then any analog output commands and the cancel signal
                // event, all in one engine task; failures are swallowed so the run still ends.
                try
                {
                    var commands = new[] { "seq:stop" }.Concat(this.AnalogOutputsCommandForSequenceCancelAsync());
                    if (this.CancelSignalCookie != null)
                    {
                        commands = commands.Concat(new[] { this.eventBuffer.GetSignalEventCommand(this.CancelSignalCookie.Value)});
                    }

                    await this.engine.EnqueueTask(c => c.Exec(commands.ToList())).ConfigureAwait(false);
                }
                catch
                {
                }

                // A plain cancellation marks the task cancelled only after the stop commands have
                // been sent or have failed.
                if (exception == null)
                {
                    this.executeTaskCompletionSource?.TrySetCanceled();
                }
            }
        }

        /// <summary>
        /// None is ignored; any other value is stored and cancels a running sequence with
        /// SynchronizationToExternalTimeBaseLost.
        /// </summary>
        public void UpdatePtpErrorRegister(GpsPtpErrors ptpErrorRegister)
        {
            if (ptpErrorRegister != GpsPtpErrors.None)
            {
                this.ptpErrorRegister = ptpErrorRegister;
                this.CancelExecution(new TestSetException("Synchronization to external time base lost.", null, EngineErrorCode.SynchronizationToExternalTimeBaseLost));
            }
        }

        /// <summary>
        /// Same as the PTP case, for the IRIG-B register.
        /// </summary>
        public void UpdateIrigBErrorRegister(IrigBErrors irigBErrorRegister)
        {
            if (irigBErrorRegister != IrigBErrors.None)
            {
                this.irigBErrorRegister = irigBErrorRegister;
                this.CancelExecution(new TestSetException("Synchronization to external time base lost.", null, EngineErrorCode.SynchronizationToExternalTimeBaseLost));
            }
        }

        private void PollingTaskExecuted(IReadOnlyList<string> results)
        {
            // The first value of each parsed reply is read as an integer.
            var step = SC.ParseInt(SC.ParseResult(results[0])[0]);
            var loop = SC.ParseInt(SC.ParseResult(results[1])[0]);

            this.AnalyzeStepLoopStatus(step, loop);
        }

        /// <summary>
        /// Analyzes the step and loop status from sequence.
        /// </summary>
        /// <param name="step">The step.</param>
        /// <param name="loop">The loop.</param>
        private async void AnalyzeStepLoopStatus(int step, int loop)
        {
            Log.Default.Trace(this.engine.TestSetId, "Sequence:GetStepLoopStatus: " + step + ", " + loop);

            // A positive step means the sequence is still running. The device step is one-based,
            // so step 3 and loop 2 raise progress for index 2 and loop 2.
            if (step > 0)
            {
                if (this.oldStep != step || this.oldLoop != loop)
                {
                    this.OnSequenceProgressChanged(new SequenceProgressChangedEventArgs(null, step - 1, loop));
                    this.oldStep = step;
                    this.oldLoop = loop;
                }
            }
            else
            {
                // A step of 0 or less is taken as the end of the run.
                var tcs = this.executeTaskCompletionSource;
                // Returns when no run is waiting or when another completion is already awaiting
                // its final poll.
                if (tcs == null || this.isSequenceCompleting)
                {
                    return;
                }

                this.isSequenceCompleting = true;

                try
                {
                    // One more immediate poll runs before the outcome is decided; the sync
                    // registers and the token are checked after it.
                    await this.statusPollingService.ExecuteNowAsync();

                    // Only synchronized runs fail on a stored PTP or IRIG-B error.
                    if (this.runSynchronized && (this.ptpErrorRegister != GpsPtpErrors.None || this.irigBErrorRegister != IrigBErrors.None))
                    {
                        throw new TestSetException("Synchronization to external time base lost.", null, EngineErrorCode.SynchronizationToExternalTimeBaseLost);
                    }

                    this.executeCancellationToken.ThrowIfCancellationRequested();
                }
                catch (OperationCanceledException)
                {
                    tcs.TrySetCanceled();
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }
                finally
                {
                    this.isSequenceCompleting = false;
                }

                // The end progress event is raised in every case. TrySetResult takes effect only
                // if the task was not already cancelled or faulted above or by CancelExecution.
                this.OnSequenceProgressChanged(new SequenceProgressChangedEventArgs(this.EndLabel, 0, 0));
                tcs.TrySetResult(null);
            }
        }

        protected virtual void OnSequenceProgressChanged(SequenceProgressChangedEventArgs e)
        {
            // Checks the caller against the thread captured in the constructor before any handler
            // runs.
            ThreadHelper.VerifyAccess(this.owningThread);
            this.SequenceProgressChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Faults a running execution with a disconnect, drops all outstanding requests and clears
        /// the synchronized flag, so BeginDeclaration must be called again before a synchronized
        /// run.
        /// </summary>
        protected override void OnOffline(EventArgs e)
        {
            base.OnOffline(e);

            this.executeTaskCompletionSource?.TrySetException(new TestSetDisconnectedException("Sequence.Offline"));
            Interlocked.Exchange(ref this.requestCount, 0);
            this.runSynchronized = false;
        }

        protected virtual void OnExecutionStarting(EventArgs e)
        {
            this.ExecutionStarting?.Invoke(this, e);
        }

        /// <summary>
        /// Only the two counters 0 and 1 are addressable here.
        /// </summary>
        private static void CheckCounterIndex(int index)
        {
            if (index != 0 && index != 1)
            {
                throw new ArgumentOutOfRangeException(nameof(index), "The counter index can be 0 or 1.");
            }
        }

        /// <summary>
        /// Zero is accepted; only negative values throw.
        /// </summary>
        private static void CheckCounterValue(int value)
        {
            if (value < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(value), "The counter value must be bigger than 0.");
            }
        }
    }
}
