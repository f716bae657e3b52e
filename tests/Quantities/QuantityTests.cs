/*
 * Checks how a Quantity in a milli unit converts between its value in seconds and its text. The
 * value 0.003 shows as "3.00 ms". The input "25,6" is read as 25.6 ms, which is 0.0256. Values
 * above MaxValue report an error on DisplayText, and the maximum itself is allowed.
 */
using System.Globalization;
using Velteto.Quantities;
using Xunit;

namespace Velteto.CmcSwift.Tests.Quantities;

public class QuantityTests
{
    /// <summary>A unit shown in milli, as the domain's Second.</summary>
    public sealed class MilliSecond : UnitDefinition<MilliSecond>
    {
        public MilliSecond() => Add(new Unit("s", new UnitFormat(0.00001, Multiplier.Milli)));
    }

    [Fact]
    public void ParsesAndFormatsWithTheMultiplier()
    {
        // The invariant culture makes the output use "." as the separator, while the parser still
        // accepts the comma in "25,6".
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        var quantity = new Quantity<MilliSecond>(0.003);
        Assert.Equal("3.00 ms", quantity.FullDisplayText);

        quantity.DisplayText = "25,6";
        Assert.Equal(0.0256, quantity.Value, 12);
        Assert.Equal("25.60", quantity.DisplayText);
        Assert.Throws<FormatException>(() => quantity.DisplayText = "abc");
    }

    [Fact]
    public void ValueOutsideMinMaxReportsAnError()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        var quantity = new Quantity<MilliSecond>(0.003) { MinValue = 0, MaxValue = 25.6e-3 };
        Assert.False(quantity.HasErrors);

        // 25.7 ms is above the maximum of 25.6e-3 s, so the quantity reports an error.
        quantity.DisplayText = "25.7";
        Assert.True(quantity.HasErrors);
        Assert.Equal("The value must be at most 25.60 ms.", Assert.Single(quantity.GetErrors(nameof(QuantityBase.DisplayText))).ErrorMessage);

        // A value equal to MaxValue clears the error, so the limit is inclusive.
        quantity.Value = 0.0256;
        Assert.False(quantity.HasErrors);
    }
}
