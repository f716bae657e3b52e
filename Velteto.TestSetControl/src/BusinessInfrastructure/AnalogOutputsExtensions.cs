using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velteto.TestSetControl.Core;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Provides access to analog output configuration services.
    /// </summary>
    public static class AnalogOutputsExtensions
    {
        /// <summary>
        /// Passes null for the first and last parameters and only supplies the amplifier
        /// configurations.
        /// </summary>
        public static Task ConfigureAsync(this IAnalogOutputs analogOutputsFunction, IReadOnlyList<IAmplifierConfiguration> amplifierConfigurations)
        {
            return analogOutputsFunction.ConfigureAsync(null, amplifierConfigurations, null);
        }

        /// <summary>
        /// Same as the list overload but takes a params array.
        /// </summary>
        public static Task ConfigureAsync(this IAnalogOutputs analogOutputsFunction, params IAmplifierConfiguration[] amplifierConfigurations)
		{
            return analogOutputsFunction.ConfigureAsync(null, amplifierConfigurations, null);
		}

        /// <summary>
        /// Passes null as the second argument.
        /// </summary>
        public static void SetPhaseMode(this IAnalogOutputs analogOutputsFunction, PhaseMode phaseMode)
        {
            analogOutputsFunction.SetPhaseMode(phaseMode, null);
        }

        /// <param name="enabled">Enables/disables synch via external signal</param>
        ///	If no value is specified, only the PPS and IEEE1588 options are enabled but not synch from external CT.
        public static void SynchronizeToExternalSource(this IAnalogOutputs analogOutputsFunction, bool enabled)
        {
            // The second argument is always true in this overload.
            analogOutputsFunction.SynchronizeToExternalSource(enabled, true);
        }
    }
}
