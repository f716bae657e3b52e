namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Base settings that every signal form shares.
    /// </summary>
    public interface ISignalForm
    {
        /// <summary>
        /// Gets or sets the amplitude (in base units) +/-Inf.
        /// </summary>
        /// <value>The amplitude.</value>
        double Amplitude { get; set; }

        /// <summary>
        /// Gets or sets the amplitude step in percent +/-Inf.
        /// </summary>
        /// <value>The amplitude step.</value>
        double AmplitudeStep { get; set; }
    }
}
