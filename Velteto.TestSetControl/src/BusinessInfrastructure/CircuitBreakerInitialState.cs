using System;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Complete circuit breaker initial state.
    /// </summary>
    public sealed class CircuitBreakerInitialState
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CircuitBreakerInitialState"/> class.
        /// </summary>
        /// <param name="circuitBreakerSimulationInstance">The circuit breaker simulation instance.</param>
        /// <param name="initialState">The breaker state.</param>
        /// <param name="isLocked">if set to <c>true</c> locks the breaker to the given position.</param>
        /// <exception cref="ArgumentNullException"><paramref name="circuitBreakerSimulationInstance"/> is <see langword="null" /></exception>
        public CircuitBreakerInitialState(CircuitBreakerSimulationInstance circuitBreakerSimulationInstance, InitialBreakerState initialState, bool isLocked = false)
        {
            // Only the simulation instance is required; the state and the lock flag are plain
            // values.
            CircuitBreakerSimulationInstance = circuitBreakerSimulationInstance ?? throw new ArgumentNullException(nameof(circuitBreakerSimulationInstance));
            InitialState = initialState;
            IsLocked = isLocked;
        }

        /// <summary>
        /// Gets the circuit breaker simulation instance.
        /// </summary>
        /// <value>
        /// The circuit breaker simulation instance.
        /// </value>
        public CircuitBreakerSimulationInstance CircuitBreakerSimulationInstance { get; }

        /// <summary>
        /// Gets the breaker state.
        /// </summary>
        /// <value>
        /// The breaker state.
        /// </value>
        public InitialBreakerState InitialState { get; }

        /// <summary>
        /// Gets a value indicating whether check the breaker is locked to the given position.
        /// </summary>
        /// <value>
        ///   <c>true</c> if breaker is locked; otherwise, <c>false</c>.
        /// </value>
        public bool IsLocked { get; }
    }
}
