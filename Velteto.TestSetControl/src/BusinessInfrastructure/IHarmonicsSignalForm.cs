using System.Collections.Generic;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Harmonics are given as orders with magnitudes in percent of the fundamental set by
    /// Frequency.
    /// </summary>
    public interface IHarmonicsSignalForm : ISignalForm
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
        /// Gets or sets the frequency step in hertz +/-Inf.
        /// </summary>
        double FrequencyStep { get; set; }

        /// <summary>
        /// Gets or sets the phase step in degrees +/-Inf.
        /// </summary>
        double PhaseStep { get; set; }

        /// <summary>
        /// Gets or sets the harmonic informations that provide all harmonic orders and their magnitude in percent.
        /// </summary>
        IReadOnlyList<HarmonicInfo> HarmonicInfos { get; set; }
    }
}
