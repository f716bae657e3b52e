/*
 * Describes the owner of a group of analog output channels: its signal type, command execution,
 * triple number and the channels it holds.
 */
using Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction;
using Velteto.TestSetControl.Core;
using System.Collections.Generic;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction
{
    internal interface IChannelParent
    {
        SignalType SignalType { get; }
        CommandExecution CommandExecution { get; }
        int TripleNumber { get; }
        IReadOnlyList<IChannel> Channels { get; }
    }
}
