namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Provides the breaker phase types
    /// </summary>
    public enum BreakerPhaseType
    {
        /// <summary>
        /// Single phases come first, then phase pairs, then all three phases together.
        /// </summary>
        L1 = 0,
        L2,
        L3,
        L1L2,
        L2L3,
        L3L1,
        L1L2L3
    }
}
