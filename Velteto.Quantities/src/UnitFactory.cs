/*
 * Creates and caches one instance per unit definition type under a lock, so concurrent first
 * requests share the single object the definition's one-instance check allows.
 */
using System;
using System.Collections.Generic;

namespace Velteto.Quantities;

internal static class UnitFactory
{
    private static readonly Dictionary<Type, UnitDefinitionBase> cache = new();

    public static TUnit GetInstance<TUnit>() where TUnit : UnitDefinition<TUnit>, new()
    {
        lock (cache)
        {
            if (cache.TryGetValue(typeof(TUnit), out UnitDefinitionBase? value))
            {
                return (TUnit)value;
            }

            var result = new TUnit();
            cache.Add(typeof(TUnit), result);

            return result;
        }
    }
}
