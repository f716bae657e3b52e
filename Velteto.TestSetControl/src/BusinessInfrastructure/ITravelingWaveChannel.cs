using Velteto.TestSetControl.Core;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Represents a traveling wave channel.
    /// </summary>
    public interface ITravelingWaveChannel
    {
        /// <summary>
        /// Gets the signal type of the travelingw wave channel.
        /// </summary>
        SignalType SignalType { get; }

        /// <summary>
        /// Gets the channel index  of the voltage amplifier (zero based index in case of a single voltage amplifier and not a three phase inlet).
        /// </summary>
        int ChannelIndex { get; }

        /// <summary>
        /// Configures the pulse properties.
        /// </summary>
        /// <param name="peakAmp">Peak value of the pulse</param>
        /// <param name="pulseOffset">Signal offset of the pulse</param>
        void AddPulse(double peakAmp, double pulseOffset);
    }
}
