using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Provides all members to control the SV sniffing.
    /// </summary>
    public interface ISampledValuesSniffing : ITestSetFunctionality, INotifyPropertyChanged
    {
        /// <summary>
        /// Runs the SV sniffing and reports the results.
        /// </summary>
        Task RunAsync(IProgress<SampledValuesSniffingInfo> sampledValuesChanged);
    }
}
