namespace Velteto.Quantities;

/// <summary>
/// Decimal prefix of a displayed value: the display value is the unit value divided by Factor, and ToString gives the
/// prefix symbol put before the unit text ("k" + "V").
/// </summary>
public sealed class Multiplier
{
    private readonly string symbol;

    private Multiplier(double factor, string symbol)
    {
        this.Factor = factor;
        this.symbol = symbol;
    }

    public static Multiplier None { get; } = new(1, "");

    public static Multiplier Kilo { get; } = new(1e3, "k");

    public static Multiplier Milli { get; } = new(1e-3, "m");

    public double Factor { get; }

    public override string ToString() => this.symbol;
}
