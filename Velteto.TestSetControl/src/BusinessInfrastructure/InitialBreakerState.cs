namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Initial state of the simulated circuit breaker poles.
    /// </summary>
    public enum InitialBreakerState : int
    {
        /// <summary>
        /// Values are fixed integers, so the opened poles map to 1..7 and Closed to 0; keep each
        /// number stable.
        /// </summary>
        Closed = 0,
        OpenL1 = 1,
        OpenL2 = 2,
        OpenL3 = 3,
        OpenL1L2 = 4,
        OpenL2L3 = 5,
        OpenL1L3 = 6,
        OpenL1L2L3 = 7,
    }
}
