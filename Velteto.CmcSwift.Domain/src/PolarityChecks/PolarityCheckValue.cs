/*
 * One channel of a polarity check in unit T, holding an active flag, an amplitude and a phase.
 * Changes to any of them are reported through the AnalogOutputChangedService fetched on attach;
 * before attachment the service is null and nothing is reported. The base class turns amplitude
 * and phase into a complex phasor.
 */
#region Using Directives

using System.Numerics;
using System.Runtime.Serialization;

using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.CmcSwift.Domain.Units;
using Velteto.DomainComposition;
using Velteto.Quantities;
#endregion

namespace Velteto.CmcSwift.Domain.PolarityChecks
{
	[DataContract]
	public class PolarityCheckValue<T> : PolarityCheckValueBase where T : UnitDefinition<T>, new()
	{
		[DataMember] private bool isActive;
		[DataMember] private readonly Quantity<T> amplitude;
		[DataMember] private readonly Quantity<Degree> phase;

		private AnalogOutputChangedService analogOutputChangedService;
		
		public PolarityCheckValue(bool isDeserializing)
			: base(isDeserializing)
		{
			// AmplitudeChanged and PhaseChanged are handed to the quantities as callbacks that
			// take the new value.
			this.amplitude = new Quantity<T>(0.0, null, this.AmplitudeChanged);
			this.phase = new Quantity<Degree>(0.0, null, this.PhaseChanged);
		}

		private PolarityCheckValue()
			: this(true)
		{
		}

		public override bool IsActive
		{
			get { return this.isActive; }
			set
			{
				// Reports only when the stored flag actually changes.
				if (!this.SetProperty(ref this.isActive, value))
				{
					return;
				}

				this.analogOutputChangedService?.RaiseChanged(this, nameof(IsActive), "");
			}
		}

		public override QuantityBase Amplitude
		{
			get { return this.amplitude; }
		}

		public override QuantityBase Phase
		{
			get { return this.phase; }
		}

		#region Overrides
		protected override void OnAttached()
		{
			base.OnAttached();

			this.analogOutputChangedService = ServiceLocator.Get<AnalogOutputChangedService>(this);
		}


		private void AmplitudeChanged(double newValue)
		{
			// A negative amplitude is folded into the phase, so -2 at 30 degrees becomes 2 at 210;
			// the phase is not wrapped, so 200 degrees becomes 380.
			if (this.Amplitude.Value < 0)
			{
				this.Amplitude.Value = -this.Amplitude.Value;
				this.Phase.Value += 180.0d;
				return;
			}

			this.analogOutputChangedService?.RaiseChanged(this, "", this.Amplitude);
		}

		private void PhaseChanged(double newValue)
		{
			this.analogOutputChangedService?.RaiseChanged(this, "", this.Phase);
		}
		#endregion
	}

	public abstract class PolarityCheckValueBase : Composite
	{
		protected PolarityCheckValueBase(bool isDeserializing) 
			: base(isDeserializing)
		{
		}

		public abstract bool IsActive { get; set; }

		public abstract QuantityBase Amplitude { get; }

		public abstract QuantityBase Phase { get; }

		/// <summary>
		/// Example: amplitude 2 at phase 90 gives about 0 + 2i.
		/// </summary>
		public Complex ToComplex() => Complex.FromPolarCoordinates(this.Amplitude.Value, QMath.ToRadian(this.Phase.Value));
	}
}
