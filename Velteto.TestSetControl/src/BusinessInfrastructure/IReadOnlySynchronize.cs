using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Synchronization status without configuring it. Request and Release reserve and free the
    /// resources.
    /// </summary>
    public interface IReadOnlySynchronize : ITestSetFunctionality, INotifyPropertyChanged, ISynchronizeStatus
    {
        /// <summary>
        /// Query the synchronization resource availability.
        /// </summary>
        /// <returns>True in case the resource is available. </returns>
        Task<bool> IsSynchronizationResourceAvailableAsync();

        /// <summary>
        /// List of currently supported synchronization modes.
        /// </summary>
        IReadOnlyList<SynchronizationMode> AvailableSynchronizationModes { get; }

        /// <summary>
        /// Requests the test set functionality.
        /// </summary>
        void Request();

        /// <summary>
        /// Releases any currently requested synchronization resources.
        /// </summary>
        void Release();
    }
}
