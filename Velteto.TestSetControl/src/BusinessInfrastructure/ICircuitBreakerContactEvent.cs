using System;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// A state change of a simulated breaker contact, reported through a binary output.
    /// </summary>
    public interface ICircuitBreakerContactEvent
    {
        /// <summary>
        /// The circuit breaker contact.
        /// </summary>
        IBinaryOutput CircuitBreakerContact { get; }

        /// <summary>
        /// The timestamp of the breaker contact.
        /// </summary>
        TimeSpan Timestamp { get; }

        /// <summary>
        /// Gets states of the circuit breaker contacts.
        /// </summary>        
        bool IsClosed { get; }
    }
}
