using System;
using System.Runtime.Serialization;

namespace Velteto.Quantities;

/// <summary>
/// A quantity of the unit definition T. The name selects a named format of the active unit (e.g. "Ratio"); the changed
/// action gets the new Value after each change.
/// </summary>
[DataContract]
public class Quantity<T> : QuantityBase where T : UnitDefinition<T>, new()
{
    public Quantity(double value = 0, string? name = null, Action<double>? changedAction = null)
        : base(UnitDefinition<T>.Instance, value, name, changedAction)
    {
    }

    private Quantity() : this(0)
    {
    }

    private protected override QuantityBase CreateInstance(string? formatName) => new Quantity<T>(0, formatName);
}
