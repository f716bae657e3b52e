/*
 * Forwards sampled-values sniffing notifications to a caller callback and can hold one Acquisition
 * resource lock during the run. RunAsync stores the callback and attaches the handler. It then
 * queries a resource value and, when the first reply value is 1, locks Acquisition and sets
 * isAcquisitionLocked before subscribing to SVSniffing. ReleaseAsync detaches, clears the callback
 * and unsubscribes, then unlocks only if the flag was set. The flag ties the lock and unlock
 * together.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.SampledValuesSniffingFunction
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Velteto.TestSetControl.BusinessInfrastructure.Internal.EngineCommands;
    using Velteto.TestSetControl.Core;
    using Velteto.TestSetControl.Foundation;

    internal class SampledValuesSniffing : TestSetFunctionality, ISampledValuesSniffing
    {
        private readonly ResourceEngineCommands resourceEngineCommands;
        /// <summary>
        /// Replaced by each RunAsync and cleared by ReleaseAsync.
        /// </summary>
        private IProgress<SampledValuesSniffingInfo> callback;
        /// <summary>
        /// 1 only after this instance locked Acquisition. Kept as an int for Interlocked.
        /// </summary>
        private int isAcquisitionLocked;

        public SampledValuesSniffing(IEngine engine, ResourceEngineCommands resourceEngineCommands)
            : base(engine)
        {
            this.resourceEngineCommands = resourceEngineCommands;
        }

        public async Task RunAsync(IProgress<SampledValuesSniffingInfo> sampledValuesChanged)
        {
            if (sampledValuesChanged == null)
            {
                throw new ArgumentNullException("sampledValuesChanged");
            }

            Interlocked.Exchange(ref this.callback, sampledValuesChanged);
            this.Engine.NotificationReceivedAsync += this.EngineNotificationReceivedAsync;

            // Only a first reply value of exactly 1 leads to the lock. Any other value subscribes
            // without locking.
            if (SC.ParseInt(SC.ParseResult(
                await this.Engine.EnqueueTask(c => c.Exec(SC.Cmd($"sys:res:get?(0,{19})"))).ConfigureAwait(false))[0]) == 1)
            {
                await this.resourceEngineCommands.LockResourcesAsync(this, new Resource(ResourceGroup.Acquisition, 1)).ConfigureAwait(false);
                // Recorded after the lock succeeds, so a failed lock leaves nothing for release to
                // undo.
                Interlocked.Exchange(ref this.isAcquisitionLocked, 1);
            }

            await this.Engine.Subscribe(NotificationType.SVSniffing).ConfigureAwait(false);
        }

        public override async Task ReleaseAsync()
        {
            this.Engine.NotificationReceivedAsync -= this.EngineNotificationReceivedAsync;
            Interlocked.Exchange(ref this.callback, null);
            // Unsubscribes before unlocking, so notifications stop before the Acquisition resource
            // is given back.
            await this.Engine.Unsubscribe(NotificationType.SVSniffing).ConfigureAwait(false);

            // Reads and resets the flag atomically, so repeated releases unlock at most once.
            if (Interlocked.Exchange(ref this.isAcquisitionLocked, 0) == 1)
            {
                await this.resourceEngineCommands.UnlockResourcesAsync(this, new Resource(ResourceGroup.Acquisition, 1)).ConfigureAwait(false);
            }
        }

        private void EngineNotificationReceivedAsync(object sender, EngineNotificationReceivedEventArgs e)
        {
            if (e.Message is SampledValuesSniffingInfo sampledValuesInfo)
            {
                // Only SampledValuesSniffingInfo messages reach the callback, and none after
                // release.
                this.callback?.Report(sampledValuesInfo);
            }
        }
    }
}
