/*
 * Forwards GOOSE status notifications from the engine to a single caller-supplied progress
 * callback. The callback field is the shared state. RunAsync sets it atomically, attaches the
 * notification handler and subscribes. ReleaseAsync clears it atomically, detaches the handler and
 * unsubscribes only while the engine is online. Going offline triggers a release.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.GooseMonitoringFunction
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Velteto.TestSetControl.Core;
    using Velteto.TestSetControl.Foundation;

    internal class GooseMonitoring : TestSetFunctionality, IGooseMonitoring
    {
        /// <summary>
        /// Null while monitoring is not running. A non-null value both marks the run and receives
        /// reports.
        /// </summary>
        private IProgress<GooseMonitoringInfo> callback;

        public GooseMonitoring(IEngine engine)
            : base(engine)
        {
        }

        public Task RunAsync(IProgress<GooseMonitoringInfo> gooseStatusChanged)
        {
            if (gooseStatusChanged == null)
            {
                throw new ArgumentNullException("gooseStatusChanged");
            }

            // The exchange stores the new callback only when none is set. On the
            // duplicate-run error, the old callback stays in place.
            if (Interlocked.CompareExchange(ref this.callback, gooseStatusChanged, null) != null)
            {
                throw new InvalidOperationException("Goose monitoring is already running.");
            }

            // The handler is attached before subscribing, so notifications that arrive once the
            // subscription is active already have a receiver.
            this.Engine.NotificationReceivedAsync += this.EngineNotificationReceivedAsync;

            return this.Engine.Subscribe(NotificationType.GooseStatus);
        }

        public Task ClearStatusAsync()
        {
            return this.Engine.EnqueueTask(c => c.Exec("sys:goose:clr(status)"));
        }

        public override Task ReleaseAsync()
        {
            // Exchange lets only one of several release calls do the teardown. Later calls find
            // null and return a completed task.
            if (Interlocked.Exchange(ref this.callback, null) != null)
            {
                this.Engine.NotificationReceivedAsync -= this.EngineNotificationReceivedAsync;

                // While offline, the unsubscribe is skipped and only the local handler and
                // callback are removed.
                return this.Engine.IsOnline ?
                           this.Engine.Unsubscribe(NotificationType.GooseStatus) :
                           Task.CompletedTask;
            }

            return Task.CompletedTask;
        }

        protected override void OnOffline(EventArgs e)
        {
            // The release is started without awaiting, and the base offline handling runs right
            // after.
            this.ReleaseAsync().NoWait(true);
            base.OnOffline(e);
        }

        private void EngineNotificationReceivedAsync(object sender, EngineNotificationReceivedEventArgs e)
        {
            if (e.Message is GooseMonitoringInfo gooseInfo)
            {
                // The null check covers a notification that arrives after release has cleared the
                // callback.
                this.callback?.Report(gooseInfo);
            }
        }
    }
}
