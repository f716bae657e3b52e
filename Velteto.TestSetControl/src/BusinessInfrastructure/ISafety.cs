using System;
using System.Threading;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Provides access to safety events.
    /// </summary>
    public interface ISafety
    {
        /// <summary>
        /// Start observing the state of the safety function.
        /// </summary>
        /// <param name="asyncStateChanged"> asynchronous action when state is changed.</param>
        /// <param name="cancellation">Observer is cancelable that observes the state.</param>
        Task ObserveState(Action<SafetyState> asyncStateChanged, CancellationToken cancellation);
    }
}
