namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Identifies the state of AuxDC output
    /// </summary>
    public enum AuxDCOutputState
    {
        /// <summary>
        /// The AuxDC output is off.
        /// </summary>
        Off = 0,
        /// <summary>
        /// The AuxDC output is on, but not armed.
        /// </summary>
        /// <remarks>The "armed" state is entered after the fixed delay of 100 ms (has been observed).</remarks>
        OnButNotArmed,
        /// <summary>
        /// The AuxDC output is on.
        /// </summary>
        On,
    }
}
