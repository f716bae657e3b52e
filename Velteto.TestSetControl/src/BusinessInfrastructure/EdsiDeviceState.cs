namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Identifies the ready state of an Edsi device
    /// </summary>
    public enum EdsiDeviceState
    {
        /// <summary>
        /// Edsi device is disconnected
        /// </summary>
        Disconnected = 0,
        /// <summary>
        /// Edsi device is connected, but not ready
        /// </summary>
        NotReady,
        /// <summary>
        /// Edsi device is connected and ready
        /// </summary>
        Ready
    }
}
