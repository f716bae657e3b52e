using System.Runtime.Serialization;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.CmcSwift.Domain.Units;

namespace Velteto.CmcSwift.Domain.TestSignals
{
    /// <summary>
    /// Defines the behavior of a voltage output signal.
    /// </summary>
    [DataContract]
    public class VOutputSignal : AnalogOutputSignal<MultiVolt, Volt, VoltSqr3, Volt3>
    {
        /// <summary>
        /// Parameterless constructor used for deserialization.
        /// </summary>
        private VOutputSignal() : this(true, 0, null!, 0, false, true, null, null, null, null) { }
        /// <summary>
        /// The secondary default is 100 / sqrt 3, and the primary default is 110000 / sqrt 3.
        /// </summary>
        private static readonly (double ratioPrim, double ratioSec, double nRatioPrim) defaults = new(63508.52961085884, 57.73502691896258, 100d / 3);
    }
}
