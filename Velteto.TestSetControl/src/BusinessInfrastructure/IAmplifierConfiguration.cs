/*
 * Read-only contract for amplifier configurations: channel count, signal type, wiring image index,
 * maximum output.
 */
using Velteto.TestSetControl.Core;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public interface IAmplifierConfiguration
    {
        int ChannelsCount { get; }

        SignalType SignalType { get; }

        int WiringImageIndex { get; }

        double MaximumOutputValue { get; }
    }
}
