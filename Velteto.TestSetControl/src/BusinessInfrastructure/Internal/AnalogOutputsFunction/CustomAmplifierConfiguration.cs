/*
 * Holds the settings of an amplifier identified by its number: signal type, output limit,
 * amplification, delays and correction factors for three phases, mode, a zero-signal flag and a
 * dynamic range factor. Settable values go through the Freezable base's SetProperty. The number
 * and channel count are fixed at construction. The low-level output and the wiring image index are
 * worked out from the number on each read.
 */
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction
{
    internal class CustomAmplifierConfiguration : Freezable, ICustomAmplifierConfiguration
    {
        /// <summary>
        /// Defaults set here: channelsCount 3, voltage signal, limit 5.0, amplification and
        /// correction factors 1.0, delays 0.0, Linear mode and no zero signal.
        /// </summary>
        internal CustomAmplifierConfiguration(int amplifierNumber, int channelsCount = 3)
        {
            ChannelsCount = channelsCount;
            AmplifierNumber = amplifierNumber;
            SignalType = SignalType.Voltage;
            MaximumOutputValue = 5.0;
            Amplification = 1.0;
            PropagationDelayPhase1 = 0.0;
            PropagationDelayPhase2 = 0.0;
            PropagationDelayPhase3 = 0.0;
            CorrectionFactorPhase1 = 1.0;
            CorrectionFactorPhase2 = 1.0;
            CorrectionFactorPhase3 = 1.0;
            CustomAmplifierConfigurationMode = CustomAmplifierConfigurationMode.Linear;
            IsZeroSignalGenerated = false;
            // Assigned to the field, unlike the values above, which go through their setters and
            // SetProperty.
            dynamicRangeFactor = 4;
        }

        public int ChannelsCount { get; }

        public int AmplifierNumber { get; }

        /// <summary>
        /// Only amplifier numbers 3, 4, 7 and 8 map to an output; any other number gives null.
        /// </summary>
        public LowLevelOutput? LowLevelOutput => LowLevelOutputHelper.FromAmplifierNumber(AmplifierNumber);

        /// <summary>
        /// The amplifier number negated; for example, amplifier 3 gives -3.
        /// </summary>
        public int WiringImageIndex => -AmplifierNumber;

        private SignalType signalType;

        public SignalType SignalType
        {
            get => signalType;
            set => SetProperty(ref signalType, value);
        }

        private double maximumOutputValue;

        public double MaximumOutputValue
        {
            get => maximumOutputValue;
            set => SetProperty(ref maximumOutputValue, value);
        }

        private double amplification;

        public double Amplification
        {
            get => amplification;
            set => SetProperty(ref amplification, value);
        }

        /// <summary>
        /// There is one delay and one correction factor for each of phases 1 to 3, with no fourth
        /// pair as in LlxAmplifierConfiguration.
        /// </summary>
        private double propagationDelayPhase1;

        public double PropagationDelayPhase1
        {
            get => propagationDelayPhase1;
            set => SetProperty(ref propagationDelayPhase1, value);
        }

        private double propagationDelayPhase2;

        public double PropagationDelayPhase2
        {
            get => propagationDelayPhase2;
            set => SetProperty(ref propagationDelayPhase2, value);
        }

        private double propagationDelayPhase3;

        public double PropagationDelayPhase3
        {
            get => propagationDelayPhase3;
            set => SetProperty(ref propagationDelayPhase3, value);
        }

        private double correctionFactorPhase1;

        public double CorrectionFactorPhase1
        {
            get => correctionFactorPhase1;
            set => SetProperty(ref correctionFactorPhase1, value);
        }

        private double correctionFactorPhase2;

        public double CorrectionFactorPhase2
        {
            get => correctionFactorPhase2;
            set => SetProperty(ref correctionFactorPhase2, value);
        }

        private double correctionFactorPhase3;

        public double CorrectionFactorPhase3
        {
            get => correctionFactorPhase3;
            set => SetProperty(ref correctionFactorPhase3, value);
        }

        private double dynamicRangeFactor;
        private CustomAmplifierConfigurationMode customAmplifierConfigurationMode;
        private bool isZeroSignalGenerated;

        public CustomAmplifierConfigurationMode CustomAmplifierConfigurationMode
        {
            get => customAmplifierConfigurationMode;
            set => SetProperty(ref customAmplifierConfigurationMode, value);
        }

        public bool IsZeroSignalGenerated
        {
            get => isZeroSignalGenerated;
            set => SetProperty(ref isZeroSignalGenerated, value);
        }

        public double DynamicRangeFactor
        {
            get => dynamicRangeFactor;
            set => SetProperty(ref dynamicRangeFactor, value);
        }
    }
}
