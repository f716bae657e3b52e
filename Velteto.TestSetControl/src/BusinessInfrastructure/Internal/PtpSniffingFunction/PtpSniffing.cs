/*
 * Forwards PTP sniffing notifications from the engine to a caller-supplied progress callback.
 * RunAsync stores the callback, attaches the handler and subscribes. ReleaseAsync reverses these
 * steps, and no resource lock is involved.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.PtpSniffingFunction
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Velteto.TestSetControl.Core;

    internal class PtpSniffing : TestSetFunctionality, IPtpSniffing
    {
        private IProgress<PtpSniffingInfo> callback;

        public PtpSniffing(IEngine engine)
            : base(engine)
        {
        }

        public Task RunAsync(IProgress<PtpSniffingInfo> ptpNetworksChanged)
        {
            if (ptpNetworksChanged == null)
            {
                throw new ArgumentNullException("ptpNetworksChanged");
            }

            // Replaces any earlier callback. There is no already-running check.
            Interlocked.Exchange(ref this.callback, ptpNetworksChanged);
            this.Engine.NotificationReceivedAsync += this.EngineNotificationReceivedAsync;

            return this.Engine.Subscribe(NotificationType.PtpSniffing);
        }

        public override Task ReleaseAsync()
        {
            // Detaching comes first, so no handler remains attached while the unsubscribe is
            // pending.
            this.Engine.NotificationReceivedAsync -= this.EngineNotificationReceivedAsync;
            Interlocked.Exchange(ref this.callback, null);

            // Unsubscribes regardless of whether the engine is online.
            return this.Engine.Unsubscribe(NotificationType.PtpSniffing);
        }


        private void EngineNotificationReceivedAsync(object sender, EngineNotificationReceivedEventArgs e)
        {
            if (e.Message is PtpSniffingInfo ptpInfo)
            {
                // Reports only PtpSniffingInfo messages, and nothing once the callback has been
                // cleared.
                this.callback?.Report(ptpInfo);
            }
        }
    }
}
