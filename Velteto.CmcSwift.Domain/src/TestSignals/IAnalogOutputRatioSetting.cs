using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.TestSignals
{
    /// <summary>
    /// Primary and secondary value of a ratio in the units of its setting mode.
    /// </summary>
    public interface IAnalogOutputRatioSetting
    {
        QuantityBase Primary { get; }

        QuantityBase Secondary { get; }
    }
}
