/*
 * Builds units whose conversion needs a factor object of type TFactor, adapting typed callbacks to
 * the untyped UnitFactor signature the base Unit stores.
 */
using System;
using System.Collections.Generic;

namespace Velteto.Quantities;

public class Unit<TFactor> : Unit where TFactor : UnitFactor
{
    /// <summary>
    /// One factor serves both directions: unit to base multiplies by it, base to unit divides, so a
    /// factor of 4 maps 2.5 units to 10 and back.
    /// </summary>
    public Unit(Func<TFactor, double> getDynamicFactor, string text, UnitFormat? format = null, Func<double, double>? coerceValue = null, IReadOnlyDictionary<string, UnitFormat>? namedFormats = null)
        : base((x, y) => x * GetFactor(getDynamicFactor, y), (x, y) => x / GetFactor(getDynamicFactor, y), text, format, coerceValue, namedFormats)
    {
    }

    /// <summary>
    /// A factor object of another type yields NaN rather than an exception, so the converted value
    /// becomes NaN.
    /// </summary>
    private static double GetFactor(Func<TFactor, double> getFactor, UnitFactor unitFactor)
    {
        if (unitFactor is TFactor tFactor)
        {
            return getFactor(tFactor);
        }
        return double.NaN;
    }


    public Unit(Func<double, TFactor, double> unitToBase, Func<double, TFactor, double> baseToUnit, string text, UnitFormat? format = null, Func<double, double>? coerceValue = null, IReadOnlyDictionary<string, UnitFormat>? namedFormats = null)
        : base((x, y) => Convert(unitToBase, x, y), (x, y) => Convert(baseToUnit, x, y), text, format, coerceValue, namedFormats)
    {
    }

    /// <summary>
    /// Same type check as GetFactor: a mismatched factor yields NaN.
    /// </summary>
    private static double Convert(Func<double, TFactor, double> convert, double value, UnitFactor unitFactor)
    {
        if (unitFactor is TFactor tFactor)
        {
            return convert(value, tFactor);
        }
        return double.NaN;
    }
}
