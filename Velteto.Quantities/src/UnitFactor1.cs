/*
 * A unit factor holding one adjustable number, raising change notification when Factor1 is set.
 */
namespace Velteto.Quantities;

public class UnitFactor1 : UnitFactor
{
    private double factor1;

    public UnitFactor1(double factor1 = 0.0)
    {
        this.factor1 = factor1;
    }

    public double Factor1
    {
        get => this.factor1;
        set => _ = SetProperty(ref this.factor1, value);
    }
}
