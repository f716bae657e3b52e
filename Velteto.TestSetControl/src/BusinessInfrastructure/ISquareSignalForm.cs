namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Square wave, whose duty cycle is limited to 0 to 100 percent.
    /// </summary>
    public interface ISquareSignalForm : ISignalForm
    {
        /// <summary>
        /// Gets or sets the frequency in hertz +/-Inf.
        /// </summary>
        /// <value>The frequency.</value>
        double Frequency { get; set; }

        /// <summary>
        /// Gets or sets the phase angle in degrees +/-Inf.
        /// </summary>
        /// <value>The phase.</value>
        double Phase { get; set; }

        /// <summary>
        /// Gets or sets the duty cycle in percent in the range from 0% to 100%.
        /// </summary>
        /// <value>The duty cycle.</value>
        double DutyCycle { get; set; }

        /// <summary>
        /// Gets or sets the frequency step in hertz +/-Inf.
        /// </summary>
        /// <value>The frequency step.</value>
        double FrequencyStep { get; set; }

        /// <summary>
        /// Gets or sets the phase step in degrees +/-Inf.
        /// </summary>
        /// <value>The phase step.</value>
        double PhaseStep { get; set; }
    }
}
