namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// EDSI device info
    /// </summary>
    public sealed class EdsiDeviceInfo
    {
        /// <summary>
        /// Contructor
        /// </summary>
        /// <param name="serialNumber">device serial number</param>
        /// <param name="type">device type</param>
        public EdsiDeviceInfo(string serialNumber, EdsiDeviceType type)
        {
            // Neither value is checked for null.
            Type = type;
            SerialNumber = serialNumber;
        }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        public string SerialNumber { get; }

        /// <summary>
        /// Gets the type of device.
        /// </summary>
        public EdsiDeviceType Type { get; }
    }
}
