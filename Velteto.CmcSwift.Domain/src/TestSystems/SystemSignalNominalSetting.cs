/*
 * Pairs a secondary nominal value with the primary value it implies through the signal's current
 * nominal ratio. Each quantity's callback derives the other value from Ratio. The signal, found
 * through ServiceLocator on attach, supplies that ratio and the value limits.
 */
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.DomainComposition;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.TestSystems
{
    /// <inheritdoc/>
    public class SystemSignalNominalSetting<TPrim, TSec> : Composite, ISystemSignalNominalSetting where TPrim : UnitDefinition<TPrim>, new() where TSec : UnitDefinition<TSec>, new()
    {
        private IAnalogOutputSignal? signal;

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemSignalNominalSetting{TPrim, TSec}"/> class.
        /// </summary>
        /// <param name="nominal">The nominal secondary value.</param>
        public SystemSignalNominalSetting(double nominal) : base(isDeserializing: false)
        {
            Primary = new Quantity<TPrim>(double.NaN, "PrimaryRatio", p => Secondary.Value = p / Ratio);
            Secondary = new Quantity<TSec>(nominal, "Ratio", s => Primary.Value = s * Ratio);
        }

        /// <inheritdoc/>
        public QuantityBase Primary { get; }

        /// <inheritdoc/>
        public QuantityBase Secondary { get; }

        /// <summary>
        /// Factor1 / Factor2 of the signal's NominalFactor, which is 1 while the signal's ratios
        /// are disabled. It is NaN before attach, so Primary stays NaN until then.
        /// </summary>
        private double Ratio => signal is not null ? signal.NominalFactor.Factor1 / signal.NominalFactor.Factor2 : double.NaN;

        /// <inheritdoc/>
        public void UpdateValues(double newSecondary)
        {
            Secondary.Value = newSecondary;
            // A secondary of 100 with a 110000:100 factor gives a primary of 110000.
            Primary.Value = newSecondary * Ratio;
        }

        /// <inheritdoc/>
        protected override void OnAttached()
        {
            base.OnAttached();
            signal = ServiceLocator.Get<IAnalogOutputSignal>(this);
            var config = signal.Ratio.Setting;
            Primary.Value = Secondary.Value * Ratio;
            // Limits are copied once, from the main ratio setting that is current at attach.
            Primary.MinValue = config.Primary.MinValue;
            Primary.MaxValue = config.Primary.MaxValue;
            Secondary.MinValue = config.Secondary.MinValue;
            Secondary.MaxValue = config.Secondary.MaxValue;
        }
    }
}
