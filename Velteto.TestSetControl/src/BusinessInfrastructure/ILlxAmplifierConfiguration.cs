/*
 * Configuration of an Llx amplifier identified by serial number, device type and triple number,
 * with a status and settable signal type, wiring image, mode, amplification, phase delays and
 * correction factors, each of the last three also in an N variant.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public interface ILlxAmplifierConfiguration : IAmplifierConfiguration
    {
        LlxOutputSignalType LlxOutputSignalType { get; }

        string SerialNumber { get; }

        LlxDeviceType LlxDeviceType { get; }

        int TripleNumber { get; }

        /// <summary>
        /// The new modifier adds a setter, while the base IAmplifierConfiguration member stays
        /// read-only.
        /// </summary>
        new Core.SignalType SignalType { get; set; }

        new int WiringImageIndex { get; set; }

        AmplifierConfigStatus Status { get; }

        // Self-defined method and properties
        CustomAmplifierConfigurationMode CustomAmplifierConfigurationMode { get; set; }

        double Amplification { get; set; }

        double AmplificationN { get; set; }

        /// <summary>
        /// Settable, and shadows the read-only base MaximumOutputValue.
        /// </summary>
        double MaximumOutputValue { get; set; }

        double PropagationDelayPhase1 { get; set; }

        double PropagationDelayPhase2 { get; set; }

        double PropagationDelayPhase3 { get; set; }

        double PropagationDelayPhaseN { get; set; }

        double CorrectionFactorPhase1 { get; set; }

        double CorrectionFactorPhase2 { get; set; }

        double CorrectionFactorPhase3 { get; set; }

        double CorrectionFactorPhaseN { get; set; }

        /// <summary>
        /// Gets or sets the additional error at 20 x Nominal (%)
        /// </summary>
        double DynamicRangeFactor { get; set; }
    }
}
