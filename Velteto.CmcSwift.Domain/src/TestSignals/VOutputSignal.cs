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
        /// Ratio values left null take the defaults; the residual (N) ratio starts at 110000 / sqrt 3
        /// to 100 / 3, and a signal without three channels takes its secondary from there too.
        /// </summary>
        public VOutputSignal(bool isDeserializing, int channelsCount, AnalogOutputConfig config, int configChannelIndex, bool hasNAuto, bool isRatioEnabled, double? prim, double? sec, double? nPrim, double? nSec)
            : base(isDeserializing, channelsCount, config, configChannelIndex, hasNAuto, isRatioEnabled,
                prim ?? defaults.ratioPrim, sec ?? defaults.ratioSec, nPrim ?? defaults.ratioPrim, nSec ?? defaults.nRatioPrim, false)
        {
        }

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
