/*
 * Extends UnitFactor1 with a second adjustable number, Factor2, for conversions that need two
 * values; both default to zero.
 */
namespace Velteto.Quantities;

public class UnitFactor2 : UnitFactor1
{
    private double factor2;

    public UnitFactor2(double factor1 = 0.0, double factor2 = 0.0)
        : base(factor1)
    {
        this.factor2 = factor2;
    }

    public double Factor2
    {
        get => this.factor2;
        set => _ = SetProperty(ref this.factor2, value);
    }
}
