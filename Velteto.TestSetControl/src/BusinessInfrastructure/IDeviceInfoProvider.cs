namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Identifies the device model and whether the device is associated rather than connected.
    /// </summary>
    public interface IDeviceInfoProvider
    {
        /// <summary>
        /// Model name of the device
        /// </summary>
        string Model { get; }

        /// <summary>
        /// Flag which is used to distinguish whether a device is connected or associated
        /// with RelaySimulationEngine
        /// </summary>
        bool IsAssociated { get; }
    }
}
