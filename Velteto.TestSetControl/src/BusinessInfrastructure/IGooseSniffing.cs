using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Provides all members to control the GOOSE sniffing.
    /// </summary>
    public interface IGooseSniffing : ITestSetFunctionality, INotifyPropertyChanged
    {
        /// <summary>
        /// Runs the GOOSE monitoring and reports the results.
        /// </summary>
        Task RunAsync(IProgress<GooseSniffingInfo> gooseChanged);
    }
}
