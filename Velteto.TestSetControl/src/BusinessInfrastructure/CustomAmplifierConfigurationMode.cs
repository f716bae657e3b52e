namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Identifies the curve transformation method of a non LLx device
    /// </summary>
    public enum CustomAmplifierConfigurationMode
    {
        /// <summary>
        /// Linear is the default (0) transformation when none is set.
        /// </summary>
        Linear = 0,
        Rogowski = 1
    }
}
