/*
 * Immutable record of one circuit breaker contact event: the binary output concerned, its TimeSpan
 * timestamp, and whether that contact is closed.
 */
using System;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.CircuitBreakerSimulationFunction
{
    internal class CircuitBreakerContactEvent : ICircuitBreakerContactEvent
    {
        public CircuitBreakerContactEvent(
            IBinaryOutput circuitBreakerContact,
            TimeSpan timestamp,
            bool isClosed)
        {
            this.CircuitBreakerContact = circuitBreakerContact;

            this.Timestamp = timestamp;

            this.IsClosed = isClosed;
        }

        public IBinaryOutput CircuitBreakerContact { get; }

        public TimeSpan Timestamp { get; }

        public bool IsClosed { get; }
    }
}
