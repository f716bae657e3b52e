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
        /// Ratio values left null take the defaults, also for the residual (N) ratio. Currents offer
        /// only the reduced setting modes (X:X and ratio at secondary nominal).
        /// </summary>
        public IOutputSignal(bool isDeserializing, int channelsCount, AnalogOutputConfig config, int configChannelIndex, bool hasNAuto, bool isRatioEnabled, double? prim, double? sec, double? nPrim, double? nSec)
            : base(isDeserializing, channelsCount, config, configChannelIndex, hasNAuto, isRatioEnabled,
                prim ?? defaults.ratioPrim, sec ?? defaults.ratioSec, nPrim ?? defaults.ratioPrim, nSec ?? defaults.ratioSec, true)
        {
        }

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
