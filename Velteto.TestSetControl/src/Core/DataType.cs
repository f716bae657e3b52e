namespace Velteto.TestSetControl.Core
{
    /// <summary>
    /// All DataType values that can be transferred via Upload and Download commands.
    /// </summary>
    /// <remarks>
    /// Other DataType values available in older firmware protocol versions.
    /// </remarks>
    public enum DataType : int
    {
        /// <summary>
        /// License File.
        /// </summary>
        LicenseFile = 1,
        /// <summary>
        /// GOOSE Configuration.
        /// </summary>
        GooseConfiguration = 2,
        /// <summary>
        /// HardwareConfig result. (System-Selftest)
        /// </summary>
        HardwareCheckResult = 6,
        /// <summary>
        /// Sampled Values Receiving Configuration.
        /// </summary>
        SampledValuesReceivingConfiguration = 13,
        /// <summary>
        /// Sampled Values Generation Configuration.
        /// </summary>
        SampledValuesGenerationConfiguration = 15,
        /// <summary>
        /// PTP Configuration.
        /// </summary>
        PtpConfiguration = 16,
        /// <summary>
        /// User defined signal.
        /// </summary>
        UserSignalData = 200
    }
}
