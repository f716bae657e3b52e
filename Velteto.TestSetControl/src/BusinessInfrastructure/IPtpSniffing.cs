using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Interface for PTP Announce Message monitoring
    /// </summary>
    public interface IPtpSniffing : ITestSetFunctionality, INotifyPropertyChanged
    {
        /// <summary>
        /// Runs the PTP Sniffing and report the result.
        /// </summary>
        Task RunAsync(IProgress<PtpSniffingInfo> ptpNetworksChanged);
    }
}
