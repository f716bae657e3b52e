using System.ComponentModel;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Common interface of a test set functionality (e.g. IAnalogOutputs, IBinaryOutputs)
    /// </summary>
    public interface ITestSetFunctionality : INotifyPropertyChanged
    {
        /// <summary>
        /// Returns true if test set is online (refers to all functionalities online), otherwise false.
        /// </summary>
        bool IsOnline { get; }

        /// <summary>
        /// Releases all resources used by this class.
        /// </summary>
        Task ReleaseAsync();
    }
}
