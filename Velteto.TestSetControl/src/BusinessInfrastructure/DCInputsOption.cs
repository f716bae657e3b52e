namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Identifies the amplifier option installed inside an CMTM device - DCInputs
    /// </summary>
    public enum DCInputsOption
    {
        /// <summary>
        /// None means no DC inputs option is installed.
        /// </summary>
        None = 0,
        DCInputs = 1
    }
}
