using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    /// <summary>
    /// Base for a client that requests, polls, cancels and clears the exclusive association of this
    /// client with the test set; members marked with VerifyAccess must be called on the creating
    /// thread.
    /// </summary>
    internal abstract class AssociationClient : Model
    {
        private readonly IEngine engine;

        private readonly Timer associationTimer;

        private TaskCompletionSource<object> associateTaskCompletionSource;

        private bool isAssociationActive;

        private bool? isAssociatedToThisClient;

        protected AssociationClient(IEngine engine)
        {
            this.engine = engine;

            // Captured on the constructing thread so that timer callbacks can post property
            // changes back to that thread's synchronization context.
            this.AsyncOperation = AsyncOperationManager.CreateOperation(null);

            // When we connect, we are not associated to this engine per se.
            // Therefore, we don't need to update the IsAssociatedToThisClient status.
            this.associationTimer = new Timer(this.AssociationTimerCallback);
        }

        public bool? IsAssociatedToThisClient
        {
            get { return this.isAssociatedToThisClient; }

            private set
            {
                // SetProperty returns false when the value is unchanged, so the trace is written
                // only on a real change.
                if (!this.SetProperty(ref this.isAssociatedToThisClient, value))
                {
                    return;
                }

                Log.Default.Trace(this.engine.TestSetId, "IsAssociatedToThisClient: " + this.isAssociatedToThisClient);
            }
        }

        /// <summary>
        /// Setting this to true starts one asynchronous query of the test set; setting it to false
        /// resets IsAssociatedToThisClient to null (unknown).
        /// </summary>
        protected bool IsAssociationActive
        {
            get
            {
                return this.isAssociationActive;
            }

            set
            {
                if (this.isAssociationActive == value)
                {
                    return;
                }

                this.isAssociationActive = value;

                // As long as IsAssociationActive, we try to update IsAssociatedToThisClient
                // to the actual state on the test set.
                if (this.isAssociationActive)
                {
                    this.UpdateIsAssociatedToThisClient();
                }

                // When IsAssociationActive turns false, we loose all knowledge about an association state.
                else
                {
                    this.IsAssociatedToThisClient = null;
                }
            }
        }

        protected AsyncOperation AsyncOperation { get; }

        /// <summary>
        /// Only one association request may be pending at a time; the returned task completes when
        /// polling sees the association granted, is canceled through the token, or faults on a
        /// command error.
        /// </summary>
        public Task AssociateAsync(CancellationToken cancellationToken)
        {
            this.VerifyAccess();

            // The field is cleared only when the request completes, is canceled or fails, so a
            // second call before then throws.
            if (this.associateTaskCompletionSource != null)
            {
                throw new InvalidOperationException("An association task is already running.");
            }

            Log.Default.Trace(this.engine.TestSetId, "AssociateAsync");

            var localTaskCompletionSource = new TaskCompletionSource<object>();
            // Published before AssociateAsyncCore runs so that the timer, cancellation and error
            // paths can all take it atomically; whichever exchanges it to null first completes it.
            Interlocked.Exchange(ref this.associateTaskCompletionSource, localTaskCompletionSource);

            this.AssociateAsyncCore(cancellationToken);

            return localTaskCompletionSource.Task;
        }

        /// <summary>
        /// Async void: every failure has to end up on the completion source, because nobody awaits
        /// this method.
        /// </summary>
        private async void AssociateAsyncCore(CancellationToken cancellationToken)
        {
            try
            {
                await this.engine.EnqueueTask(c => c.Exec("sys:a:mode(1)", "sys:a:set(request)")).ConfigureAwait(false);

                // Setup the timer and the cancellation here. This will result on an immediate callback with
                // the requested state. If we would do this before the "sys:a:set(request)", the timer would
                // immediately recognize the connection as active and thus claim the connection when
                // it is idle.
                // One-shot timer; the callback re-arms it while the association is not granted
                // yet. It is armed before the cancellation is registered, because a token that is
                // already canceled runs CancelAssociation at once, which stops the timer.
                this.associationTimer.Change(this.engine.Options.StatusPollingDelay, Timeout.Infinite);
                cancellationToken.Register(this.CancelAssociation);
            }
            catch (Exception exception)
            {
                // Only faults the request if no other path has taken the completion source
                // already.
                Interlocked.Exchange(ref this.associateTaskCompletionSource, null)?.SetException(exception);
            }
        }

        /// <summary>
        /// With append false, every existing association entry is cleared first, then this client
        /// is added in append mode. The property is set to true without querying the test set.
        /// </summary>
        public async Task DirectAssociateAsync(bool append = true)
        {
            this.VerifyAccess();

            Log.Default.Trace(this.engine.TestSetId, "DirectAssociateAsync");

            if (!append)
            {
                var responseString = await this.engine.EnqueueTask(c => c.Exec("sys:a?(count)"));
                // Takes the count from the first ';'-separated field of the response; a
                // non-numeric field throws FormatException out of this method.
                var iopanelCount = int.Parse(
                    responseString.Split(new[] { ';' })[0],
                    CultureInfo.InvariantCulture);

                var commands = Enumerable
                    .Range(0, iopanelCount)
                    .Select(x => $"sys:a?(info, {x})")
                    .ToArray();

                var responses = await this.engine.EnqueueTask(c => c.Exec(commands));

                // The first ','-separated field of each info response is used as the identifier
                // passed to the clear command.
                commands = responses
                    .Select(x => $"sys:a:clr(\"{x.Split(new[] { ',' })[0]}\")")
                    .ToArray();

                await this.engine.EnqueueTask(c => c.Exec(commands));
            }

            await this.engine.EnqueueTask(c => c.Exec("sys:a:mode(1)", "sys:a:set(append)"));

            this.IsAssociatedToThisClient = true;
        }

        public async Task DisassociateAsync()
        {
            this.VerifyAccess();

            Log.Default.Trace(this.engine.TestSetId, "DisassociateAsync");

            await this.engine.EnqueueTask(c => c.Exec("sys:a:set(clr)"));

            // Set only after the clear command succeeds; if it throws, the property keeps its old
            // value.
            this.IsAssociatedToThisClient = false;
        }

        protected override void OnDispose(bool disposing)
        {
            if (disposing)
            {
                this.associationTimer.Dispose();
            }

            base.OnDispose(disposing);
        }

        /// <summary>
        /// Registered on the AssociateAsync token; it can run on any thread, including
        /// synchronously during Register when the token is already canceled.
        /// </summary>
        private async void CancelAssociation()
        {
            Log.Default.Trace(this.engine.TestSetId, "CancelAssociation");

            // Return immediately if no request is active.
            if (this.associateTaskCompletionSource == null)
            {
                return;
            }

            // Stop the timer.
            this.associationTimer.Change(Timeout.Infinite, Timeout.Infinite);

            try
            {
                // Send cancel command.
                // We use Exec here because we are not sure yet, if an association has been pending.
                // There is a potential conflict if an association has been granted just in the moment
                // where there is a cancellation. 
                await this.engine.EnqueueTask(c => c.Exec("sys:a:set(cancel)")).ConfigureAwait(false);

                // Cancel or Set associateTaskCompletionSource.
                var localTaskCompletionSource = Interlocked.Exchange(ref this.associateTaskCompletionSource, null);

                // Null when a concurrent poll already completed the request as granted; in that
                // case the cancel is silently dropped.
                localTaskCompletionSource?.TrySetCanceled();
            }
            catch (Exception exception)
            {
                Interlocked.Exchange(ref this.associateTaskCompletionSource, null)?.TrySetException(exception);
            }
        }

        /// <summary>
        /// Async void: errors are only logged, and the property keeps its previous value.
        /// </summary>
        private async void UpdateIsAssociatedToThisClient()
        {
            try
            {
                var isAssociatedToTestSet = await this.QueueGetIsAssociatedAsync();

                this.IsAssociatedToThisClient = isAssociatedToTestSet;
            }
            catch (Exception e)
            {
                Log.Default.Warn("GetIsAssociated error: {0}", e);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread; each query either completes the pending request or
        /// schedules exactly one more poll.
        /// </summary>
        private async void AssociationTimerCallback(object userState)
        {
            try
            {
                var isAssociatedToTestSet = await this.QueueGetIsAssociatedAsync().ConfigureAwait(false);

                // Query has been successful.

                // Check if the connection has been granted. We do this even if the IsAssociationActive
                // property is false. This can happen, when the AssociateAsync call immediately finishes
                // when the connection is associated.
                if (isAssociatedToTestSet)
                {
                    // Post the update of the IsAssociated property to the async operation. By doing this,
                    // we let any other recently scheduled operations about disconnecting the test set run
                    // before. If we would call this directly (not posted), there would be a race condition
                    // breaking the logic of the associate task. For instance, the asynchronous disconnect
                    // and exception handling might get lost.
                    // ReSharper disable once ImplicitlyCapturedClosure
                    this.AsyncOperation.Post(() => this.IsAssociatedToThisClient = true);

                    // Complete other race condition workaround.
                    Interlocked.Exchange(ref this.associateTaskCompletionSource, null)?.TrySetResult(null);
                }

                // The connection has not been granted (yet).
                else
                {
                    // We just poll again after the normal delay.
                    this.associationTimer.Change(this.engine.Options.StatusPollingDelay, Timeout.Infinite);
                }
            }
            catch (Exception exception)
            {
                // A failed query stops polling, because the timer is not re-armed, and faults the
                // pending request if one exists.
                Interlocked.Exchange(ref this.associateTaskCompletionSource, null)?.TrySetException(exception);
            }
        }

        /// <summary>
        /// Any response other than a first field equal to 1, including an empty response, counts as
        /// not associated.
        /// </summary>
        private Task<bool> QueueGetIsAssociatedAsync()
        {
            return this.engine.EnqueueTask(
                client =>
                    {
                        var responses = SC.ParseResult(client.Exec("sys:a:set?"));

                        return responses.Length != 0 && SC.ParseInt(responses[0]) == 1;
                    });
        }
    }
}
