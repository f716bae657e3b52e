namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// EDSI info
    /// </summary>
    public sealed class EdsiInfo
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="portNumber">port number </param>
        /// <param name="state">device status</param>
        public EdsiInfo(int portNumber, EdsiDeviceState state)
        {
            // The port number is not range-checked.
            State = state;
            PortNumber = portNumber;
        }

        /// <summary>
        /// Gets the port number.
        /// </summary>
        public int PortNumber { get; }

        /// <summary>
        /// Gets the state.
        /// </summary>
        public EdsiDeviceState State { get; }
    }
}
