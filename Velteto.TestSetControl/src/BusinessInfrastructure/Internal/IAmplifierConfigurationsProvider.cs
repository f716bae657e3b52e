/*
 * Declares a source of amplifier configurations, exposed as a read-only indexed list.
 */
using System.Collections.Generic;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    interface IAmplifierConfigurationsProvider
    {
        IReadOnlyList<IAmplifierConfiguration> AmplifierConfigurations { get; }
    }
}
