/*
 * A labelled sequence step with the device commands to run there. SequenceCommandGeneration writes
 * its lists in a fixed order: event buffer, sequence value, analog output, binary output, then
 * traveling wave trigger commands. The lists are read-only properties created with the object, so
 * callers fill them rather than replace them.
 */
using Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.BinaryOutputsFunction;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.TravelingWaveFunction;
using System.Collections.Generic;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction
{
    /// <summary>
    /// A sequence block containing channel commands.
    /// </summary>
    internal class SequenceBlock : SequenceCommand
    {
        public ISequenceLabel Label { get; set; }

        public List<AnalogOutputCommand> AnalogOutputCommands { get; } = new List<AnalogOutputCommand>();

        public List<BinaryOutputCommand> BinaryOutputCommands { get; } = new List<BinaryOutputCommand>();

        public List<SequenceValueCommand> SequenceValueCommands { get; } = new List<SequenceValueCommand>();

        public List<TravelingWaveTriggerCommand> TravelingWaveTriggerCommands { get; } = new List<TravelingWaveTriggerCommand>();

        public List<EventBufferCommand> EventBufferCommands { get; } = new List<EventBufferCommand>();
    }
}
