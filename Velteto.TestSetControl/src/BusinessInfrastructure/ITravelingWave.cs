using Velteto.TestSetControl.Core;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Implements support for IEC 61850-9-2 LE traveling wave first voltage source.
    /// Not supported with independent voltage sources from low level interfaces.
    /// </summary>
    public interface ITravelingWave : ITestSetFunctionality
    {
        /// <summary>
        /// Gets all available channels.
        /// </summary>
        IReadOnlyList<ITravelingWaveChannel> GetAvailableChannels();

        /// <summary>
        /// Selects the channels that are used and configures them.
        /// </summary>
        Task ConfigurePulsesAsync(IReadOnlyList<ITravelingWaveChannel> channels);

        /// <summary>
        /// Configures the time offset of the start of the pulses relative to the signal generation.
        /// </summary>
        void SetTrigger(double triggerTime);

        /// <summary>
        /// Sets the type of physical port that is used for the traveling wave signal.
        /// </summary>
        /// <param name="port">Mandatory parameter specifying the physical port used for the traveling wave.</param>
        void Init(int port);
    }
}
