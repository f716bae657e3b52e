using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Provides all members to control the GOOSE monitoring.
    /// </summary>
    public interface IGooseMonitoring : ITestSetFunctionality, INotifyPropertyChanged
    {
        /// <summary>
        /// Runs the GOOSE monitoring and reports the status.
        /// </summary>
        Task RunAsync(IProgress<GooseMonitoringInfo> gooseStatusChanged);

        /// <summary>
        /// Clears the GOOSE monitoring status.
        /// </summary>
        Task ClearStatusAsync();
    }
}
