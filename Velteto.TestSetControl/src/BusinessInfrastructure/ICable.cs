using System.Threading.Tasks;
using Velteto.TestSetControl.Foundation;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Provides functions to communicate with safety cables.
    /// </summary>
    public interface ICable
    {
        /// <summary>
        /// Gets the status of a given cable.
        /// </summary>
        /// <param name="identifier">Identifier of the cable.</param>
        /// <returns>Status of the cable.</returns>
        Task<CableStatus> GetStatus(int identifier);

        /// <summary>
        /// Ask if the specified cable is connected and if a zero-signal is needed for it.
        /// </summary>
        /// <param name="identifier">Identifier of the cable. Can be null to query for any cable.</param>
        Task<bool> IsZeroSignalNeeded(int? identifier = null);
    }
}
