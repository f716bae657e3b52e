namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Amplifier configuration that the user defines, including per-phase delay and correction. The
    /// L1 to L3 values are set independently.
    /// </summary>
    public interface ICustomAmplifierConfiguration : IAmplifierConfiguration
    {
        /// <summary>
        /// Gets the amplifier number this configuration refers to.
        /// </summary>
        int AmplifierNumber { get; }

        /// <summary>
        /// Gets the low level output.
        /// </summary>
        LowLevelOutput? LowLevelOutput { get; }

        /// <summary>
        /// Gets or sets the type of the signal.
        /// </summary>
        /// <value>The type of the signal.</value>
        Core.SignalType SignalType { get; set; }

        /// <summary>
        /// Gets or sets the custom amplifier configuration mode.
        /// </summary>
        CustomAmplifierConfigurationMode CustomAmplifierConfigurationMode { get; set; }

        /// <summary>
        /// Indicates if the specified amplifier has the ability to produce a zero signal or not.
        /// </summary>
        bool IsZeroSignalGenerated { get; set; }

        /// <summary>
        /// Gets or sets the amplification.
        /// </summary>
        /// <value>The amplification.</value>
        double Amplification { get; set; }

        /// <summary>
        /// Gets or sets the maximum value of the amplifier's output.
        /// </summary>
        /// <value>The maximum (nominal) output value of the amplifier.</value>
        double MaximumOutputValue { get; set; }

        /// <summary>
        /// Gets or sets the propagation delay (ms) of L1.
        /// </summary>
        /// <value>The propagation delay phase1.</value>
        double PropagationDelayPhase1 { get; set; }

        /// <summary>
        /// Gets or sets the propagation delay (ms) of L2.
        /// </summary>
        /// <value>The propagation delay phase2.</value>
        double PropagationDelayPhase2 { get; set; }

        /// <summary>
        /// Gets or sets the propagation delay (ms) of L3.
        /// </summary>
        /// <value>The propagation delay phase3.</value>
        double PropagationDelayPhase3 { get; set; }

        /// <summary>
        /// Gets or sets the correction factor of L1.
        /// </summary>
		/// <value>The correction factor phase1.</value>
        double CorrectionFactorPhase1 { get; set; }

        /// <summary>
        /// Gets or sets the correction factor of L2.
        /// </summary>
        /// <value>The correction factor phase2.</value>
        double CorrectionFactorPhase2 { get; set; }

        /// <summary>
        /// Gets or sets the correction factor of L3.
        /// </summary>
        /// <value>The correction factor phase3.</value>
        double CorrectionFactorPhase3 { get; set; }

        /// <summary>
        /// Gets or sets the additional error at 20 x Nominal (%)
        /// </summary>
        double DynamicRangeFactor { get; set; }
    }
}
