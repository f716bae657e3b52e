/*
 * Keeps the list of units for one kind of quantity and which one is active, and allows one
 * instance per concrete definition type, created lazily through UnitFactory.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Waf.Foundation;

namespace Velteto.Quantities;

public abstract class UnitDefinition<TConcrete> : UnitDefinitionBase
    where TConcrete : UnitDefinition<TConcrete>, new()
{
    /// <summary>
    /// Static per closed generic type, so each concrete definition counts its own constructions; a
    /// second one throws, even when made with new directly.
    /// </summary>
    private static int instanceCount;

    protected UnitDefinition()
    {
        if (Interlocked.Increment(ref instanceCount) > 1)
        {
            throw new InvalidOperationException("Only 1 instance (singleton) is allowed");
        }
    }

    public static TConcrete Instance => instance.Value;

    private static readonly Lazy<TConcrete> instance = new(UnitFactory.GetInstance<TConcrete>);
}

public abstract class UnitDefinitionBase : Model
{
    private Unit? active;
    private readonly List<Unit> units = [];

    protected UnitDefinitionBase()
    {
    }

    public Unit? Active
    {
        get => this.active;
        set
        {
            // Rejects any unit that was not added through Add.
            if (!this.units.Contains(value!))
            {
                throw new ArgumentException("Active unit must be a unit from the Units list");
            }

            _ = SetProperty(ref this.active, value);
        }
    }

    public IReadOnlyList<Unit> Units => this.units;

    public Unit Add(Unit unit)
    {
        this.units.Add(unit);
        // The first added unit becomes active; later additions leave the selection as it is.
        this.Active ??= unit;
        return unit;
    }
}
