/*
 * Holds the configuration of an LLX device on a port: identity, triple number, output signal type,
 * channel count, status, and adjustable amplification, delays and correction factors for phases 1
 * to 3 and N. Identity values are fixed in the constructor, which also maps the device type text
 * to LlxDeviceType. Adjustable values go through the Freezable base's SetProperty. The wiring
 * image index is checked against its range before it is stored.
 */
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;
using System;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction
{
    internal class LlxAmplifierConfiguration : Freezable, ILlxAmplifierConfiguration
    {
        public LlxAmplifierConfiguration(int port, string configId, string serialNumber, string deviceType, int tripleNumber,
                                        LlxOutputSignalType outputSignalsType, int channelsCount,
                                        double maximumOutputValue, AmplifierConfigStatus status)
        {
#pragma warning disable HAA0101
            Port = port;
            SerialNumber = serialNumber;
            ConfigId = configId;
            TripleNumber = tripleNumber;
            LlxOutputSignalType = outputSignalsType;
            ChannelsCount = channelsCount;
            MaximumOutputValue = maximumOutputValue;
            Status = status;
            // Amplification, delays and correction factors are not set here and stay 0 until
            // assigned.
            dynamicRangeFactor = 4;

            // Matching is exact and case-sensitive: "LLX2" gives Llx2, while "llx2" or a null
            // string reaches default and throws.
            switch (deviceType)
            {
                case "LLX1":
                    LlxDeviceType = LlxDeviceType.Llx1;
                    break;

                case "LLX2":
                    LlxDeviceType = LlxDeviceType.Llx2;
                    break;

                case "LLX3":
                    LlxDeviceType = LlxDeviceType.Llx3;
                    break;

                case "LLX4":
                    LlxDeviceType = LlxDeviceType.Llx4;
                    break;

                default:
                    // Thrown during construction, so no object is created for an unknown device
                    // type.
                    throw new ArgumentException("Invalid device type");
            }
#pragma warning restore
        }

        /// <summary>
        /// Port, identity, triple number, channel count and status are read-only after
        /// construction.
        /// </summary>
        public int Port { get; }

        public string ConfigId { get; }

        public string SerialNumber { get; }

        public LlxDeviceType LlxDeviceType { get; }

        public LlxOutputSignalType LlxOutputSignalType { get; }

        public int ChannelsCount { get; }

        public int TripleNumber { get; }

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

        public AmplifierConfigStatus Status { get; }

        private double amplification;

        public double Amplification
        {
            get => amplification;
            set => SetProperty(ref amplification, value);
        }

        private double amplificationN;

        /// <summary>
        /// Stored and set independently of Amplification.
        /// </summary>
        public double AmplificationN
        {
            get => amplificationN;
            set => SetProperty(ref amplificationN, value);
        }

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

        /// <summary>
        /// Each of phases 1, 2, 3 and N has its own delay and correction factor, one pair more than
        /// CustomAmplifierConfiguration.
        /// </summary>
        private double propagationDelayPhaseN;

        public double PropagationDelayPhaseN
        {
            get => propagationDelayPhaseN;
            set => SetProperty(ref propagationDelayPhaseN, value);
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

        private double correctionFactorPhaseN;

        public double CorrectionFactorPhaseN
        {
            get => correctionFactorPhaseN;
            set => SetProperty(ref correctionFactorPhaseN, value);
        }

        private double dynamicRangeFactor;
        /// <summary>
        /// Uses the same mode type as CustomAmplifierConfiguration and keeps the enum's default
        /// value until set.
        /// </summary>
        private CustomAmplifierConfigurationMode customAmplifierConfigurationMode;

        public CustomAmplifierConfigurationMode CustomAmplifierConfigurationMode
        {
            get => customAmplifierConfigurationMode;
            set => SetProperty(ref customAmplifierConfigurationMode, value);
        }

        public double DynamicRangeFactor
        {
            get => dynamicRangeFactor;
            set => SetProperty(ref dynamicRangeFactor, value);
        }

        /// <summary>
        /// Starts at 0, outside the accepted range, until the setter is called.
        /// </summary>
        private int wiringImageIndex;

        public int WiringImageIndex
        {
            get => wiringImageIndex;
            set
            {
                // The accepted range is -2999 to -2000 inclusive. -2000 is stored, while -1999 or
                // -3000 throw before SetProperty runs, so once set the stored value stays in
                // range.
                if (value < -2999 || value > -2000)
                {
#pragma warning disable CA1303
                    throw new ArgumentOutOfRangeException(nameof(value), "Wiring image index of LLX device must be in the range [-2999,-2000].");
#pragma warning restore
                }

                SetProperty(ref wiringImageIndex, value);
            }
        }
    }
}
