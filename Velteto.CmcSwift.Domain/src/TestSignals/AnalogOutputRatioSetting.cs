using System.ComponentModel.DataAnnotations;
using Velteto.CmcSwift.Domain.Core;
using Velteto.DomainComposition;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.TestSignals
{
    /// <summary>
    /// Represents a voltage ratio setting between <typeparamref name="TPrim"/> and <typeparamref name="TSec"/>.
    /// </summary>
    public class AnalogOutputRatioSetting<TPrim, TSec> : Composite, IAnalogOutputRatioSetting where TPrim : UnitDefinition<TPrim>, new() where TSec : UnitDefinition<TSec>, new()
    {
        /// <summary>
        /// Resolved in OnAttached; null before that.
        /// </summary>
        private IAnalogOutputSignal signal = null!;
		/// <summary>
		/// Initializes a new instance of the <see cref="AnalogOutputRatioSetting{TPrim, TSec}"/> class.
		/// </summary>
		/// <param name="primary">The ratio's primary quantity.</param>
		/// <param name="secondary">The ratio's secondary quantity.</param>
		public AnalogOutputRatioSetting(double primary, double secondary) : base(isDeserializing: false)
        {
			Primary = new Quantity<TPrim>(primary, "PrimaryRatio");
            Secondary = new Quantity<TSec>(secondary, "Ratio");
			// The rule flags a primary smaller than the secondary, e.g. 100 against 110.
			QuantityValidationRule.CreateAndAdd(ValidateValues, Primary, Secondary);
        }

        /// <inheritdoc/>
        public QuantityBase Primary { get; }
        /// <inheritdoc/>
        public QuantityBase Secondary { get; }
        /// <inheritdoc/>
		protected override void OnAttached()
		{
			base.OnAttached();
			signal = ServiceLocator.Get<IAnalogOutputSignal>(this);
            var type = signal.SignalType;
            // Voltage signals get a lower limit of 0.01, other signal types 0.001; the upper limit
            // is one million for both quantities.
            Primary.MinValue = (Secondary.MinValue = type is SignalType.V ? 0.01 : 0.001);
            Primary.MaxValue = (Secondary.MaxValue = 1_000_000);
		}

        private IEnumerable<string> ValidateValues(ValidationContext context)
        {
            // A null result means the values are valid.
            return Primary.Value < Secondary.Value ? [Properties.Resources.PrimaryMustBeGreaterError] : null!;
		}
	}
}
