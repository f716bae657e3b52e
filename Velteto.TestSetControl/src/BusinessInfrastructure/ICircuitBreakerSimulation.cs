using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Provides all members to configure and start Short Circuit Breaker Simulations
    /// </summary>
    public interface ICircuitBreakerSimulation : INotifyPropertyChanged
    {
        /// <summary>
        /// Provides the maximum number of supported circuit breaker simulations.
        /// </summary>
        int? MaxSimulations { get; }

        /// <summary>
        /// Provides reference to the configured simulation instances
        /// </summary>
        IReadOnlyList<CircuitBreakerSimulationInstance> ConfiguredSimulations { get; }

        /// <summary>
        /// Occurs when the state of on or more circuit breaker contacts were changed.
        /// </summary>
        event EventHandler<CircuitBreakerContactsChangedEventArgs> CircuitBreakerContactsChanged;

        /// <summary>
        /// Configures and starts the specified circuit breaker simulations.
        /// </summary>
        /// <param name="circuitBreakerSimulations">The circuit breaker simulations which shall be started</param>
        Task StartAsync(IReadOnlyList<CircuitBreakerSimulationInstance> circuitBreakerSimulations);

        /// <summary>
        /// Stops any currently running circuit breaker simulation. 
        /// </summary>
        Task StopAsync();

        /// <summary>
        /// Resets the initial states to the previously configured circuit breaker simulation(s).
        /// </summary>
        /// <param name="initialBreakerStates">circuit breaker simulation configuration(s).</param>
        Task ResetInitialStatesAsync(IReadOnlyList<CircuitBreakerInitialState> initialBreakerStates);

        /// <summary>
        /// Frees any locked short circuit breaker simulation instances.
        /// </summary>
        Task FreeCircuitBreakerSimulationsAsync();

        /// <summary>
        /// Sends a TRIP command to the currently running circuit breaker simulation.
        /// </summary>
        /// <param name="circuitBreakerSimulationInstance">The short circuit breaker simulation.</param>
        /// <param name="breakerPhaseType">Specifies for which phases the TRIP command shall be applied.</param>
        void SendTrip(CircuitBreakerSimulationInstance circuitBreakerSimulationInstance, BreakerPhaseType breakerPhaseType);

        /// <summary>
        /// Sends a CLOSE command to the currently running circuit breaker simulation.
        /// </summary>
        /// <param name="circuitBreakerSimulationInstance">The short circuit breaker simulation.</param>
        /// <param name="breakerPhaseType">Specifies for which phases the CLOSE command shall be applied.</param>
        void SendClose(CircuitBreakerSimulationInstance circuitBreakerSimulationInstance, BreakerPhaseType breakerPhaseType);
    }
}
