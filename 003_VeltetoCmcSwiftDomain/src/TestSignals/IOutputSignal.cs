using System.Runtime.Serialization;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.CmcSwift.Domain.Units;

namespace Velteto.CmcSwift.Domain.TestSignals
{
    /// <summary>
    /// Defines the behavior of a current output signal.
    /// </summary>
    [DataContract]
    public class IOutputSignal : AnalogOutputSignal<MultiAmpere, Ampere, Ampere, Ampere>
    {
        /// <summary>
        /// Parameterless constructor used for deserialization.
        /// </summary>
        private IOutputSignal() : this(true, 0, null!, 0, false, true, null, null, null, null) { }
        /// <summary>
        /// Default primary and secondary values of 1000 to 1.
        /// </summary>
        private static readonly (double ratioPrim, double ratioSec) defaults = new(1000, 1);
    }
}
