using Velteto.CmcSwift.Domain.TestSetCapabilities;

namespace Velteto.CmcSwift.Domain.TestSetConfigs
{
    /// <summary>
    /// Gives the capability of the selected test set to the parts below it.
    /// </summary>
    public interface ITestSetCapabilityProvider
    {
        TestSetCapability Capability { get; }
    }
}
