/*
 * Holds a complex power and mirrors it into read-only quantities: Apply stores the value and
 * recomputes P from the real part, Q from the imaginary part, S from the magnitude and Phi as the
 * angle in degrees, so each Apply refreshes all four at once.
 */
using System.Numerics;

using Velteto.CmcSwift.Domain.Units;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.Core
{
	public class PowerValue
	{
		private Complex power;
		private readonly Quantity<MultiWatt> p = new Quantity<MultiWatt>();
		private readonly Quantity<MultiVar> q = new Quantity<MultiVar>();
		private readonly Quantity<MultiVA> s = new Quantity<MultiVA>();
		private readonly Quantity<Degree> phi = new Quantity<Degree>();

		public IReadOnlyQuantity P => this.p;

		public IReadOnlyQuantity Q => this.q;

		public IReadOnlyQuantity S => this.s;

		public IReadOnlyQuantity Phi => this.phi;

		public void Apply(Complex newPower)
		{
			this.power = newPower;
			this.UpdateProperties();
		}

		public Complex ToComplex() => this.power;

		public override string ToString() => $"PowerValue: {this.P.FullDisplayText} {this.Q.FullDisplayText}; {this.S.FullDisplayText} @ {this.Phi.FullDisplayText}";

		/// <summary>
		/// Example: Apply(3 + 4i) gives P 3, Q 4, S 5 and Phi about 53.13, because Complex.Phase is
		/// atan2(4, 3) in radians and falls between -180 and 180 degrees after conversion.
		/// </summary>
		private void UpdateProperties()
		{
			this.p.Value = this.power.Real;
			this.q.Value = this.power.Imaginary;
			this.s.Value = this.power.Magnitude;
			this.phi.Value = QMath.ToDegree(this.power.Phase);
		}
	}
}
