/*
 * Event buffer function declaring a request, the start and stop of observing with an optional
 * error callback and optional analog output change logging, and a SignalEvent call that takes an
 * integer cookie.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using Velteto.TestSetControl.Foundation;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public interface IEventBuffer : INotifyPropertyChanged, ITestSetFunctionality
    {
        /// <summary>
        /// Occurs when a signal event was occurred.
        /// </summary>
        event System.EventHandler<SignalEventOccurredEventArgs> SignalEventOccurred;

        Task RequestAsync();

        Task StartObservingAsync(System.Action<System.Exception> errorOccurred = null, bool logAnalogOutputChanges = false);

        Task StopObservingAsync();

        bool? IsObserving { get; }

        void SignalEvent(int cookie);
    }
}
