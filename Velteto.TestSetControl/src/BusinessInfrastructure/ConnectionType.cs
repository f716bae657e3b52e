namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Identifies the connection type of a connected device
    /// </summary>
    public enum ConnectionType
    {
        /// <summary>
        /// The explicit values keep each connection type's number fixed.
        /// </summary>
        Eth = 0,
        Usb = 1,
        WLan = 2,
        Bluetooth = 3,
        Remote = 4
    }
}
