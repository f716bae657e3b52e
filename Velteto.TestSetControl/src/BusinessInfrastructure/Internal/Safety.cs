/*
 * Turns safety notifications from the engine into SafetyState values for a callback supplied by
 * the caller. SafetyNotification validates the raw consolidated state number. ObserveState
 * attaches handlers to the engine's notification and offline events, subscribes to safety
 * notifications, then waits until the caller cancels or the engine goes offline. CreateInfo
 * collapses the detailed consolidated states into fewer SafetyState values.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Velteto.TestSetControl.Core;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    internal sealed class SafetyNotification
    {
        public SafetyNotification(int consolidatedState)
        {
            // Enum.IsDefined rejects any number with no named member, so ConsolidatedState always
            // holds a defined value.
            if (!Enum.IsDefined(typeof(SafetyConsolidatedState), consolidatedState))
            {
                throw new ArgumentException(
                    $"{nameof(SafetyConsolidatedState)} value is unknown: {consolidatedState}",
                    nameof(consolidatedState));
            }

            ConsolidatedState = (SafetyConsolidatedState)consolidatedState;
        }

        public SafetyConsolidatedState ConsolidatedState { get; }
    }

    internal class Safety : ISafety
    {
        private readonly IEngine engine;

        public Safety(IEngine engine)
        {
            this.engine = engine;
        }

        /// <summary>
        /// On caller cancellation it unsubscribes and returns normally. Going offline makes it
        /// throw TestSetDisconnectedException and skip the unsubscribe. Handlers are attached
        /// before Subscribe so early notifications are not missed, and the finally block removes
        /// them on every exit path, including a failing Subscribe.
        /// </summary>
        public async Task ObserveState(Action<SafetyState> asyncStateChanged, CancellationToken cancellation)
        {
            Exception error = null;

            // The linked source lets either the caller's token or the offline handler end the wait
            // below.
            using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellation);

            void OnNotificationReceivedAsync(object sender, EngineNotificationReceivedEventArgs e)
            {
                if (e.Message is SafetyNotification notification)
                {
                    asyncStateChanged(CreateInfo(notification));
                }
            }

            void OnOfflineAsync(object sender, EventArgs args)
            {
                // ??= keeps the first error if offline is raised more than once.
                error ??= new TestSetDisconnectedException(nameof(Safety) + ".ObserveState.Offline");
                cts.Cancel();
            }

            try
            {
                engine.OfflineAsync += OnOfflineAsync;
                engine.NotificationReceivedAsync += OnNotificationReceivedAsync;

                await engine.Subscribe(NotificationType.Safety).ConfigureAwait(false);

                try
                {
                    // This infinite delay ends only through cancellation. The resulting exception
                    // is swallowed so that the error check below decides the outcome.
                    await Task.Delay(Timeout.InfiniteTimeSpan, cts.Token).ConfigureAwait(false);
                }
                catch (Exception)
                {
                    // ignore cancellation, will be thrown below
                }

                if (error != null)
                {
                    throw error;
                }

                await engine.Unsubscribe(NotificationType.Safety).ConfigureAwait(false);
            }
            finally
            {
                engine.NotificationReceivedAsync -= OnNotificationReceivedAsync;
                engine.OfflineAsync -= OnOfflineAsync;
            }
        }

        /// <summary>
        /// Several consolidated states share one result: for example, Discovering and Updating both
        /// give NotReady, and Locked gives SafeLocked while Standby gives Safe. A defined state not
        /// listed here throws NotSupportedException.
        /// </summary>
        private static SafetyState CreateInfo(SafetyNotification notification)
        {
            switch (notification.ConsolidatedState)
            {
                case SafetyConsolidatedState.Unconfirmed:
                    return SafetyState.Unconfirmed;

                case SafetyConsolidatedState.Disabled:
                    return SafetyState.Disabled;

                case SafetyConsolidatedState.Locked:
                    return SafetyState.SafeLocked;

                case SafetyConsolidatedState.Standby:
                    return SafetyState.Safe;

                case SafetyConsolidatedState.FailSafe:
                    return SafetyState.FailSafe;

                case SafetyConsolidatedState.Discovering:
                case SafetyConsolidatedState.Updating:
                    return SafetyState.NotReady;

                case SafetyConsolidatedState.Ready:
                case SafetyConsolidatedState.Outputting:
                    return SafetyState.ActiveReady;

                case SafetyConsolidatedState.PowerOn:
                case SafetyConsolidatedState.Infeed:
                case SafetyConsolidatedState.Arming:
                case SafetyConsolidatedState.Disarming:
                case SafetyConsolidatedState.EmergencyShutOff:
                    return SafetyState.Active;

                default:
                    throw new NotSupportedException(notification.ConsolidatedState.ToString());
            }
        }
    }
}
