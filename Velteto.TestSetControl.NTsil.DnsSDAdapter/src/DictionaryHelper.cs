using System;
using System.Collections.Generic;

namespace Velteto.TestSetControl.NTsil.DnsSDAdapter;

internal static class DictionaryHelper
{
    /// <summary>
    ///     Determines whether two <see cref="IReadOnlyDictionary{TKey, TValue}" /> are equal.
    /// </summary>
    /// <typeparam name="TKey">
    ///     The type of the key.
    /// </typeparam>
    /// <typeparam name="TValue">
    ///     The type of the value.
    /// </typeparam>
    /// <param name="first">
    ///     The first dictionary.
    /// </param>
    /// <param name="second">
    ///     The second dictionary.
    /// </param>
    /// <param name="valueComparer">
    ///     The comparer for the values or null to use
    ///     <see cref="EqualityComparer{TValue}.Default" />.
    /// </param>
    /// <returns>
    ///     A value indicating whether the dictionaries are equal.
    /// </returns>
    /// <remarks>
    ///     https://stackoverflow.com/questions/3804367/checking-if-two-dictionaries-are-equal
    /// </remarks>
    public static bool DictionaryEqual<TKey, TValue>(
        this IReadOnlyDictionary<TKey, TValue> first,
        IReadOnlyDictionary<TKey, TValue> second,
        IEqualityComparer<TValue>? valueComparer = null)
    {
        // Same instance, including both null, is equal without walking entries.
        if (ReferenceEquals(first, second))
        {
            return true;
        }

        // Equal counts plus every key of first found in second means the key sets match, so second
        // needs no reverse walk.
        if (first.Count != second.Count)
        {
            return false;
        }

        // Null selects the default comparer; keys are compared by second's own key comparer
        // through TryGetValue.
        valueComparer ??= EqualityComparer<TValue>.Default;

        foreach (var kvp in first)
        {
            if (!second.TryGetValue(kvp.Key, out var value))
            {
                return false;
            }

            // A key present in both but with a different value, such as a changed option string,
            // makes them unequal.
            if (!valueComparer.Equals(kvp.Value, value))
            {
                return false;
            }
        }

        return true;
    }
}
