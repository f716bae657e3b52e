namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Provides the reason if a CT test has failed.
    /// </summary>
    public enum CTTestError
    {
        /// <summary>Test has failed due to missing or uninitialized test data.</summary>
        MissingData,
        /// <summary>Test has failed due to an internal error.</summary>
        Internal, Timeout, Shutdown,
        /// <summary> Test has failed due to wrong wiring</summary>
        Wiring,
        /// <summary> Test has failed due to reaching the current overload limit</summary>
        Overload
    }
}
