using System.ComponentModel;
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.DomainComposition;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.TestSignals
{
    /// <summary>
    /// An analog output signal (V or I) built from one channel group of an output config.
    /// </summary>
    public interface IAnalogOutputSignal : IParentProvider, INotifyPropertyChanged
    {
        SignalType SignalType { get; }

        int ChannelsCount { get; }

        AnalogOutputConfig Config { get; }

        int ConfigChannelIndex { get; }

        bool IsRatioEnabled { get; set; }

        IAnalogOutputRatio Ratio { get; }

        /// <summary>
        /// Ratio of the neutral (residual) output; null when the signal has none.
        /// </summary>
        IAnalogOutputRatio? NRatio { get; }

        UnitFactor2 NominalFactor { get; }

        UnitFactor2? NominalNFactor { get; }

        double GetResidualFactor();
    }
}
