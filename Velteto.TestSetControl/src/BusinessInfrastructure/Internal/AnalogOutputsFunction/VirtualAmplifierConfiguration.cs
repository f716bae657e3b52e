/*
 * Describes one virtual amplifier claimed by ConfigureAsync: its number, signal type, generator,
 * triple number and a fixed three channels.
 */
using System;
using Velteto.TestSetControl.Core;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction
{
    internal class VirtualAmplifierConfiguration : IAmplifierConfiguration
    {
        public VirtualAmplifierConfiguration(SignalType signalType, int amplifierNumber, int wiringImageIndex, int tripleNumber)
        {
            ChannelsCount = 3;
            SignalType = signalType;
            AmplifierNumber = amplifierNumber;
            WiringImageIndex = wiringImageIndex;
            TripleNumber = tripleNumber;
            // Voltage gives 10e-3 × int.MaxValue / √2 ≈ 15.18 million, and current gives 1e-3 ×
            // int.MaxValue / √2 ≈ 1.52 million; ConfigureAsync passes this value into amp:def.
            MaximumOutputValue = (signalType == SignalType.Voltage ? 10e-3 : 1e-3) * int.MaxValue / Math.Sqrt(2);
        }

        public int ChannelsCount { get; }

        public SignalType SignalType { get; }

        public int AmplifierNumber { get; }

        public int WiringImageIndex { get; }
        
        public int TripleNumber { get; }
        
        public double MaximumOutputValue { get; }
    }
}
