/*
 * Read-only view of analog output status: the amplifier configurations plus flags for over
 * temperature and safety switch-off by disarm or emergency off.
 */
using System.Collections.Generic;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    internal interface IAnalogOutputsInfoProvider 
    {
        IReadOnlyList<IAmplifierConfiguration> AmplifierConfigurations { get; }
        bool OverTemperatureError { get; }
        bool SafetySwitchOffBecauseOfDisarm { get; }
        bool SafetySwitchOffBecauseOfEmergencyOff { get; }
    }
}
