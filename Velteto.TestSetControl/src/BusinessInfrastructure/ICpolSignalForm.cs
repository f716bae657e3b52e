namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// A CPOL signal form adds only a phase to the base amplitude settings.
    /// </summary>
    public interface ICpolSignalForm : ISignalForm
    {
        /// <summary>
        /// Gets or sets the phase angle in degrees +/-Inf.
        /// </summary>
        double Phase { get; set; }
    }
}
