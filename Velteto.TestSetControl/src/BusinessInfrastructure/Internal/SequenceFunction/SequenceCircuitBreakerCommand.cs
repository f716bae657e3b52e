/*
 * Holds a circuit breaker simulation setting that cannot change: index, closed state and breaker
 * phase type. As a sequence value command, CircuitBreakerSimulationCommandGeneration turns it into
 * a device string, either inside a block or after seq:end.
 */
using Velteto.TestSetControl.Core;
using System;
using System.Runtime.CompilerServices;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction
{
    /// <summary>
    /// A sequence command for setting the circuit breaker simulation.
    /// </summary>
    internal class SequenceCircuitBreakerCommand : SequenceValueCommand
    {
        public SequenceCircuitBreakerCommand(int index, bool isClosed, BreakerPhaseType breakerPhaseType)
        {
            this.Index = index;
            this.IsClosed = isClosed;
            this.BreakerPhaseType = breakerPhaseType;
        }

        public int Index { get; }

        public bool IsClosed { get; }

        public BreakerPhaseType BreakerPhaseType { get; }
    }
}
