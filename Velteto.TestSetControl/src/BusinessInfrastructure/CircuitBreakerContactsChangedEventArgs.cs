using System;
using System.Collections.Generic;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Circuit breaker contacts changed event arguments.
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    public class CircuitBreakerContactsChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CircuitBreakerContactsChangedEventArgs"/> class.
        /// </summary>
        /// <param name="circuitBreakerContactEvents">The circuit breaker contact events.</param>
        public CircuitBreakerContactsChangedEventArgs(IReadOnlyList<ICircuitBreakerContactEvent> circuitBreakerContactEvents)
        {
            // The list is stored as passed, so it may be null.
            CircuitBreakerContactEvents = circuitBreakerContactEvents;
        }

        /// <summary>
        /// Gets the circuit breaker contact events.
        /// </summary>
        /// <value>
        /// The circuit breaker contact events.
        /// </value>
        public IReadOnlyList<ICircuitBreakerContactEvent> CircuitBreakerContactEvents { get; }
    }
}
