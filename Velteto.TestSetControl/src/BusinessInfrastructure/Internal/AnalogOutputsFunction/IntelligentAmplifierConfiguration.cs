/*
 * Describes a group of amplifiers with a fixed id, channel count, output limit, wiring image index
 * and status. Amplifiers and an optional zero configuration are added while the object is not
 * frozen. The signal type comes from the first amplifier added. CanCombine decides, pair by pair,
 * whether this group can be used together with other groups.
 */
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction
{
    [DebuggerDisplay("{ChannelsCount}x{SignalType} - {WiringImageIndex}")]
    internal class IntelligentAmplifierConfiguration : Freezable, IIntelligentAmplifierConfiguration
    {
        private readonly List<AmplifierInfo> amplifiers = new List<AmplifierInfo>();
        private SignalType signalType;

        public IntelligentAmplifierConfiguration(string configId, int channelsCount, double maximumOutputValue, int wiringImageIndex, AmplifierConfigStatus status)
        {
            ConfigId = configId;
            ChannelsCount = channelsCount;
            MaximumOutputValue = maximumOutputValue;
            WiringImageIndex = wiringImageIndex;
            Status = status;
        }

        public IReadOnlyList<AmplifierInfo> Amplifiers => amplifiers;

        public string ConfigId { get; }

        public int ChannelsCount { get; }

        public double MaximumOutputValue { get; }

        public int WiringImageIndex { get; }

        public SignalType SignalType
        {
            get => signalType;
            private set => SetProperty(ref signalType, value);
        }

        public AmplifierConfigStatus Status { get; }

        public IntelligentAmplifierConfiguration ZeroConfig { get; private set; }

        public uint ZeroChannelNumber { get; private set; }

        public void AddAmplifier(AmplifierInfo amplifier)
        {
            // The frozen check runs before the list changes, and SetZeroConfig does the same.
            ThrowIfFrozen();
            amplifiers.Add(amplifier);
            // Only the first amplifier sets SignalType; later amplifiers of another type leave it
            // unchanged.
            if (amplifiers.Count == 1)
            {
                SignalType = amplifier.SignalType;
            }
        }

        public void SetZeroConfig(IIntelligentAmplifierConfiguration zeroConfig, uint channelNumber)
        {
            ThrowIfFrozen();
            // The cast needs this concrete class; any other implementation of the interface throws
            // InvalidCastException.
            ZeroConfig = (IntelligentAmplifierConfiguration) zeroConfig;
            ZeroChannelNumber = channelNumber;
        }

        public bool CanCombine(IReadOnlyList<IIntelligentAmplifierConfiguration> amplifierConfigurations)
        {
            // An empty list gives true, since All holds for no elements.
            return amplifierConfigurations.All(amplifierConfiguration => CanCombine((IntelligentAmplifierConfiguration) amplifierConfiguration));
        }

        private bool CanCombine(IntelligentAmplifierConfiguration intelligentAmplifierConfig)
        {
            // Both groups need at least one amplifier, because index 0 is read. A differing
            // internal flag or signal type counts as combinable.
            if (intelligentAmplifierConfig.Amplifiers[0].IsInternal != Amplifiers[0].IsInternal
                || intelligentAmplifierConfig.SignalType != SignalType)
            {
                return true;
            }

            // With the same internal flag and signal type, the groups combine only if no amplifier
            // number appears in both; for example, numbers 1,2 and 2,3 share 2 and give false.
            return !amplifiers.Join(
                intelligentAmplifierConfig.Amplifiers,
                ia => ia.Number,
                ib => ib.Number,
                (ia, ib) => ia).Any();
        }
    }
}
