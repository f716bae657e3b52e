/*
 * Groups a fixed number of output channels that share one signal type, triple number, amplifier
 * configuration and command queue. Each channel gets the tuple as its parent, and changes made on
 * the tuple or its channels are added as commands to the shared CommandExecution instead of acting
 * at once.
 */
using Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction;
using Velteto.TestSetControl.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction
{
    internal class AnalogOutputTuple : IAnalogOutputTuple, IChannelParent
    {
        public AnalogOutputTuple(CommandExecution commandExecution, SignalType signalType, int channelsCount, int wiringImageIndex, int tripleNumber, IAmplifierConfiguration amplifierConfig)
        {
            CommandExecution = commandExecution;
            SignalType = signalType;
            WiringImageIndex = wiringImageIndex;
            TripleNumber = tripleNumber;
            AmplifierConfig = amplifierConfig;
            // Each channel receives this tuple before Channels is assigned, so a channel
            // constructor must not read Parent.Channels. A channelsCount of 0 gives an empty list,
            // and a negative count makes Enumerable.Range throw.
            Channels = Enumerable.Range(1, channelsCount)
                                 .Select(_ => new Channel(this, signalType)).ToArray();
        }

        public CommandExecution CommandExecution { get; }

        public SignalType SignalType { get; }

        public int WiringImageIndex { get; }

        public int TripleNumber { get; }

        public IAmplifierConfiguration AmplifierConfig { get; }

        public IReadOnlyList<IChannel> Channels { get; }

        public void SetResidualFactor(double residualFactor)
        {
            // Both bounds are inclusive: -100 and 100 are queued, while 100.5 throws before any
            // command is added.
            if (residualFactor < -100 || residualFactor > 100)
            {
                throw new ArgumentOutOfRangeException(nameof(residualFactor));
            }
            CommandExecution.AddCommand(new AnalogOutputZeroComponentCommand(this, residualFactor));
        }
    }
}
