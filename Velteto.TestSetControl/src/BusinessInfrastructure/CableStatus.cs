namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Provides the status of a cable.
    /// </summary>
    public enum CableStatus
    {
        /// <summary>
        /// Ready is 0, and every other value describes a reason the cable cannot be used.
        /// </summary>
        Ready = 0,
        NoCableConnected,
        WrongCableConnected,
        UnknownIdentifier,
        OtherIssue
    }
}
