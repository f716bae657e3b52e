using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.TestSignals
{
    /// <summary>
    /// A ratio setting entered as turns ratio and secondary value.
    /// </summary>
    public interface IAnalogOutputRatioRatioSetting : IAnalogOutputRatioSetting
    {
        QuantityBase Ratio { get; }
    }
}
