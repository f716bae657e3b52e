namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Identifies the amplifier option installed inside an CTM device - Analog Outputs
    /// </summary>
    public enum AnalogOutputOption 
    {
        /// <summary>
        /// None marks that no analog output amplifier option is installed.
        /// </summary>
        None = 0,
        Convertible4 = 1,
        Voltage3Convertible1 = 2,
        Convertible3 = 3,
        HighCurrent = 4
    }
}
