using System;
using System.Threading;
using System.Threading.Tasks;
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;
using NotificationType = Velteto.TestSetControl.Core.NotificationType;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.EdsiFunction
{
    /// <summary>
    /// The electronic Device Selection Interface (eDSI) allows device insertion and removal to be detected automatically using a simple
    /// device detectable protocol, facilitating faster test throughput and device characterization.
    /// </summary>
    internal class Edsi : TestSetFunctionality, IEdsi
    {
        /// <summary>
        /// Non-null exactly while observing runs; swapped atomically to allow only one observer.
        /// </summary>
        private IProgress<EdsiInfo> callback;

        public Edsi(IEngine engine)
            : base(engine)
        {
        }

        /// <summary>
        /// Starts for eDSI messages to be sent by the engine.
        /// Only one concurrently running task is supported.
        /// </summary>
        /// <param name="edsiChanged">Task to run when eDSI inserted/removed message is received. Must not be null.</param>
        public Task RunAsync(IProgress<EdsiInfo> edsiChanged)
        {
            if (edsiChanged == null)
            {
                throw new ArgumentNullException(nameof(edsiChanged));
            }

            // The exchange stores the new callback only when none is set. On the duplicate-run
            // error, the old callback stays in place.
            if (Interlocked.CompareExchange(ref callback, edsiChanged, null) != null)
            {
                throw new InvalidOperationException("eDSI observing is already running.");
            }

            // The handler is attached before subscribing so no notification arriving right after
            // the subscription is missed.
            Engine.NotificationReceivedAsync += EngineNotificationReceivedAsync;
            return Engine.Subscribe(NotificationType.Edsi);
        }

        public override Task ReleaseAsync()
        {
            // Only the call that clears a set callback detaches and unsubscribes, so repeated
            // releases do nothing.
            if (Interlocked.Exchange(ref callback, null) != null)
            {
                Engine.NotificationReceivedAsync -= EngineNotificationReceivedAsync;

                // When offline there is no device to unsubscribe from, so it completes at once.
                if (!Engine.IsOnline)
                {
                    return Task.CompletedTask;
                }

                return Engine.Unsubscribe(NotificationType.Edsi);
            }

            return Task.CompletedTask;
        }

        public async Task<EdsiDeviceInfo> GetEdsiDeviceInfoAsync(int port)
        {
            VerifyAccess();
            Log.Default.Trace(Engine.TestSetId, nameof(GetEdsiDeviceInfoAsync));
            var result = await Engine.EnqueueTask(client => client.Exec($"edsi({port}):def?")).ConfigureAwait(false);

            // A status of 2 is the only one that carries type and identity; any other status
            // yields null.
            if (result.ParseResult()[0].ParseInt() != 2)
            {
                return null;
            }

            // Field 1 holds the type code and field 2 the identity.
            var deviceType = FromString(result.ParseResult()[1]);
            return new EdsiDeviceInfo(result.ParseResult()[2], deviceType);
        }

        protected override void OnOffline(EventArgs e)
        {
            // Fire-and-forget release so the offline handler does not wait for the engine.
            ReleaseAsync().NoWait(true);

            base.OnOffline(e);
        }

        private void EngineNotificationReceivedAsync(object sender, EngineNotificationReceivedEventArgs e)
        {
            if (e.Message is EdsiInfo edsiChanged)
            {
                // callback may be cleared concurrently by ReleaseAsync, hence the null check.
                callback?.Report(edsiChanged);
            }
        }

        private static EdsiDeviceType FromString(string deviceType)
        {
            switch (deviceType)
            {
                case "LLX1":
                    return EdsiDeviceType.Llx1;
                case "LLX2":
                    return EdsiDeviceType.Llx2;
                case "LLX3":
                    return EdsiDeviceType.Llx3;
                case "LLX4":
                    return EdsiDeviceType.Llx4;
                case "TWX1":
                    return EdsiDeviceType.Twx1;
            }

            // Any unlisted code, including null, maps to Unknown instead of throwing.
            return EdsiDeviceType.Unknown;
        }
    }
}
