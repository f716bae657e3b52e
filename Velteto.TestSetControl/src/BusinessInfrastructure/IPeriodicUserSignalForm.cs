using System.Collections.Generic;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public interface IPeriodicUserSignalForm : ISignalForm
    {
        /// <summary>
        /// Gets or sets the frequency in hertz +/-Inf.
        /// </summary>
        double Frequency { get; set; }

        /// <summary>
        /// Gets or sets the phase angle in degrees +/-Inf.
        /// </summary>
        double Phase { get; set; }

        /// <summary>
        /// Gets or sets the sample values. 0.0 (0%) ... 1.0 (100%).
        /// </summary>
        IReadOnlyList<double> SampleValues { get; set; }

        /// <summary>
        /// Gets or sets the frequency step in hertz +/-Inf.
        /// </summary>
        double FrequencyStep { get; set; }

        /// <summary>
        /// Gets or sets the phase step in degrees +/-Inf.
        /// </summary>
        double PhaseStep { get; set; }
    }
}
