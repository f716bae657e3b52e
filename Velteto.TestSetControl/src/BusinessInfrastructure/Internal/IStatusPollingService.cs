/*
 * Holds polling tasks that can be registered and deregistered, and runs polling on demand
 * asynchronously.
 */
using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    internal interface IStatusPollingService
    {
        void RegisterTask(PollingTask pollingTask);

        void DeregisterTask(PollingTask pollingTask);

        Task ExecuteNowAsync();
    }
}
