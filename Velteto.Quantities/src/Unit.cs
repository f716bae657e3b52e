/*
 * Represents a unit as a pair of conversions to and from a base value, plus its text, default
 * format, named formats and optional value coercion. Every public constructor reduces to the
 * private protected one, which stores the two delegates taking a value and a UnitFactor;
 * UnitToBase and BaseToUnit only invoke them, so factor-aware subclasses can read the factor while
 * simpler units ignore it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Velteto.Quantities;

public class Unit
{
    /// <summary>
    /// Shared by every unit created without named formats, so those units don't each allocate an
    /// empty dictionary.
    /// </summary>
    private static readonly ReadOnlyDictionary<string, UnitFormat> emptyNamedFormats = new(new Dictionary<string, UnitFormat>());
    private readonly Func<double, double>? coerceValue;
    private readonly Func<double, UnitFactor, double> unitToBase;
    private readonly Func<double, UnitFactor, double> baseToUnit;

    public Unit(Func<double, double> unitToBase, Func<double, double> baseToUnit, string text, UnitFormat? format = null, Func<double, double>? coerceValue = null, IReadOnlyDictionary<string, UnitFormat>? namedFormats = null)
        : this((unitValue, unitFactor) => unitToBase(unitValue), (baseValue, unitFactor) => baseToUnit(baseValue), text, format, coerceValue, namedFormats)
    {
    }

    /// <summary>
    /// Linear unit that ignores the factor object: with a factor of 1000, 2.5 becomes 2500 in base
    /// and 2500 returns to 2.5.
    /// </summary>
    public Unit(double factor, string text, UnitFormat? format = null, Func<double, double>? coerceValue = null, IReadOnlyDictionary<string, UnitFormat>? namedFormats = null)
        : this((unitValue, unitFactor) => unitValue * factor, (baseValue, unitFactor) => baseValue / factor, text, format, coerceValue, namedFormats)
    {
    }

    /// <summary>
    /// Both directions return the value unchanged, so this unit's values are the base values.
    /// </summary>
    public Unit(string text, UnitFormat? format = null, Func<double, double>? coerceValue = null, IReadOnlyDictionary<string, UnitFormat>? namedFormats = null)
        : this((unitValue, unitFactor) => unitValue, (baseValue, unitFactor) => baseValue, text, format, coerceValue, namedFormats)
    {
    }

    private protected Unit(Func<double, UnitFactor, double> unitToBase, Func<double, UnitFactor, double> baseToUnit, string text, UnitFormat? format = null, Func<double, double>? coerceValue = null, IReadOnlyDictionary<string, UnitFormat>? namedFormats = null)
    {
        this.unitToBase = unitToBase;
        this.baseToUnit = baseToUnit;
        this.Text = text;
        // Without an explicit format the unit uses the UnitFormat defaults: a resolution of 0.001
        // and no fixed multiplier.
        this.Format = format ?? new UnitFormat();
        this.coerceValue = coerceValue;
        this.NamedFormats = namedFormats ?? emptyNamedFormats;
    }

    public string Text { get; }

    public UnitFormat Format { get; }

    public IReadOnlyDictionary<string, UnitFormat> NamedFormats { get; }

    internal double UnitToBase(double unitValue, UnitFactor unitFactor)
    {
        return this.unitToBase(unitValue, unitFactor);
    }

    internal double BaseToUnit(double baseValue, UnitFactor unitFactor)
    {
        return this.baseToUnit(baseValue, unitFactor);
    }

    internal double CoerceValue(double source)
    {
        // Without a coerce callback the value passes through unchanged.
        return this.coerceValue is null ? source : this.coerceValue(source);
    }
}
