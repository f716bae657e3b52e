using System.Collections.Generic;
using Velteto.TestSetControl.Core;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.TravelingWaveFunction
{
    class TravelingWaveChannel : ITravelingWaveChannel
    {
        readonly List<TravelingWavePulse> travelingWavePulses;

        /// <summary>
        /// Starts with no pulses; a channel without pulses contributes no commands.
        /// </summary>
        public TravelingWaveChannel(SignalType signalType, int channelIndex)
        {
            SignalType = signalType;
            ChannelIndex = channelIndex;
            travelingWavePulses = new List<TravelingWavePulse>();
        }

        public SignalType SignalType { get; }
        public int ChannelIndex { get; }
        public IReadOnlyList<TravelingWavePulse> TravelingWavePulses => travelingWavePulses;

        /// <summary>
        /// Add a traveling wave pulse for this channel
        /// </summary>
        /// <param name="amplitude">peak amplitude in A or V, depending on the channel type</param>
        /// <param name="offset">time in µs, can be positive or negative</param>
        public void AddPulse(double amplitude, double offset)
        {
            // Pulses keep insertion order, which is the order their add commands are sent.
            travelingWavePulses.Add(new TravelingWavePulse(amplitude, offset));
        }
    }
}
