/*
 * Forwards GOOSE sniffing notifications to a caller callback. While sniffing, it may hold one
 * Acquisition resource lock. RunAsync replaces any earlier callback, attaches the handler and
 * queries a resource value. When the first reply value is 1, it locks Acquisition and records that
 * in isAcquisitionLocked before subscribing. ReleaseAsync detaches, clears the callback,
 * unsubscribes, and unlocks only if the flag shows a lock is held.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.GooseSniffingFunction
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Velteto.TestSetControl.BusinessInfrastructure.Internal.EngineCommands;
    using Velteto.TestSetControl.Core;
    using Velteto.TestSetControl.Foundation;

    internal class GooseSniffing : TestSetFunctionality, IGooseSniffing
    {
        private readonly ResourceEngineCommands resourceEngineCommands;
        private IProgress<GooseSniffingInfo> callback;
        /// <summary>
        /// 0 or 1, kept as an int so Interlocked can read and reset it atomically.
        /// </summary>
        private int isAcquisitionLocked;

        public GooseSniffing(IEngine engine, ResourceEngineCommands resourceEngineCommands)
            : base(engine)
        {
            this.resourceEngineCommands = resourceEngineCommands;
        }

        public async Task RunAsync(IProgress<GooseSniffingInfo> gooseChanged)
        {
            if (gooseChanged == null)
            {
                throw new ArgumentNullException("gooseChanged");
            }

            // Unlike GooseMonitoring, there is no already-running check, so a second run replaces
            // the callback.
            Interlocked.Exchange(ref this.callback, gooseChanged);
            this.Engine.NotificationReceivedAsync += this.EngineNotificationReceivedAsync;

            if (SC.ParseInt(SC.ParseResult(
                await this.Engine.EnqueueTask(c => c.Exec(SC.Cmd($"sys:res:get?(0,{19})"))).ConfigureAwait(false))[0]) == 1)
            {
                await this.resourceEngineCommands.LockResourcesAsync(this, new Resource(ResourceGroup.Acquisition, 1)).ConfigureAwait(false);
                // Set only after the lock succeeds. If locking throws, the flag stays 0 and
                // release will not try to unlock.
                Interlocked.Exchange(ref this.isAcquisitionLocked, 1);
            }

            await this.Engine.Subscribe(NotificationType.GooseSniffing)
                .ConfigureAwait(false);
        }

        public override async Task ReleaseAsync()
        {
            this.Engine.NotificationReceivedAsync -= this.EngineNotificationReceivedAsync;
            Interlocked.Exchange(ref this.callback, null);
            // Unsubscribes whether or not the engine is online.
            await this.Engine.Unsubscribe(NotificationType.GooseSniffing).ConfigureAwait(false);

            // Exchange reads and resets the flag in one step, so a second release does not unlock
            // again.
            if (Interlocked.Exchange(ref this.isAcquisitionLocked, 0) == 1)
            {
                await this.resourceEngineCommands.UnlockResourcesAsync(this, new Resource(ResourceGroup.Acquisition, 1)).ConfigureAwait(false);
            }
        }

        private void EngineNotificationReceivedAsync(object sender, EngineNotificationReceivedEventArgs e)
        {
            if (e.Message is GooseSniffingInfo gooseInfo)
            {
                // Null-conditional because release may clear the callback while a notification is
                // being handled.
                this.callback?.Report(gooseInfo);
            }
        }
    }
}
