using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.TestSystems
{
    /// <summary>
    /// Nominal value of a signal within an output system, as primary and secondary value.
    /// </summary>
    public interface ISystemSignalNominalSetting
    {
        QuantityBase Primary { get; }

        QuantityBase Secondary { get; }

        /// <summary>
        /// Sets the secondary value and derives the primary one from the signal's ratio.
        /// </summary>
        void UpdateValues(double newSecondary);
    }
}
