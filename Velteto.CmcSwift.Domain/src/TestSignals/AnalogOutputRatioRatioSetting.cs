using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.Units;
using Velteto.DomainComposition;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.TestSignals
{
	/// <summary>
	/// Represents a voltage ratio setting between in form of transformer ratio and <typeparamref name="TSec"/>.
	/// </summary>
	public class AnalogOutputRatioRatioSetting<TSec> : Composite, IAnalogOutputRatioRatioSetting where TSec : UnitDefinition<TSec>, new()
    {
        private readonly Quantity<Ratio> primary;

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalogOutputRatioRatioSetting{TSec}"/> class.
        /// </summary>
        /// <param name="primary">The ratio's primary quantity.</param>
        /// <param name="secondary">The ratio's secondary quantity.</param>
        public AnalogOutputRatioRatioSetting(double primary, double secondary) : base(isDeserializing: false)
        {
            // The primary is hidden behind the interface and is always derived as secondary times
            // ratio.
            this.primary = new Quantity<Ratio>(primary);
            Secondary = new Quantity<TSec>(secondary, "Ratio", s => this.primary.Value = Secondary.Value * Ratio.Value);
            // The initial ratio is primary / secondary, e.g. 11000 / 110 gives 100; a zero
            // secondary gives infinity or NaN.
            Ratio = new Quantity<Ratio>(primary / secondary, nameof(Velteto.CmcSwift.Domain.Units.Ratio), r => this.primary.Value = Secondary.Value * Ratio.Value);
        }

        /// <inheritdoc/>
        QuantityBase IAnalogOutputRatioSetting.Primary => primary;
        /// <inheritdoc/>
        public QuantityBase Ratio { get; }
        /// <inheritdoc/>
        public QuantityBase Secondary { get; }
        /// <inheritdoc/>
        protected override void OnAttached()
		{
			base.OnAttached();
			var type = ServiceLocator.Get<IAnalogOutputSignal>(this).SignalType;
            Ratio.MinValue = 1;
            // The upper ratio limit is 1e8 for voltage signals and 1e9 for other signal types; the
            // lower limit is 1 for both.
            Ratio.MaxValue = type is SignalType.V ? 100_000_000 : 1_000_000_000;
            Secondary.MinValue = type is SignalType.V ? 0.01 : 0.001;
            Secondary.MaxValue = 1_000_000;
		}
	}
}
