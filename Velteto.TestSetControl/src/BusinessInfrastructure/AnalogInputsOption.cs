namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Identifies the amplifier option installed inside an CMTM device - Analog Inputs
    /// </summary>
    public enum AnalogInputsOption
    {
        /// <summary>
        /// Each value selects what the analog inputs slot is used as.
        /// </summary>
        BinaryInputs = 0,
        AnalogInputs = 1
    }
}
