/*
 * Builds the command string for one sequence circuit breaker command. An open command gives
 * "cb(index):trip(phase)" and a closed one gives "cb(index):close(phase)", with the phase text
 * taken from CircuitBreakerSimulationCommands.GetAsString.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.CircuitBreakerSimulationFunction
{
    using Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction;
    using Velteto.TestSetControl.Foundation;

    internal static class CircuitBreakerSimulationCommandGeneration
    {
        public static string BuildCircuitBreakerCommand(SequenceCircuitBreakerCommand command)
        {
            if (!command.IsClosed)
            {
                return SC.Format("cb({0}):trip({1})", command.Index, CircuitBreakerSimulationCommands.GetAsString(command.BreakerPhaseType));
            }

            return SC.Format("cb({0}):close({1})", command.Index, CircuitBreakerSimulationCommands.GetAsString(command.BreakerPhaseType));
        }
    }
}
