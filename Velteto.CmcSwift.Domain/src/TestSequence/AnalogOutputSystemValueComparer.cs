/*
 * Treats two system values as equal when their systems are equal, and hashes by the system so both
 * stay consistent.
 */
using System.Collections.Generic;
using Velteto.CmcSwift.Domain.TestSignals;

namespace Velteto.CmcSwift.Domain.TestSequence;

public sealed class AnalogOutputSystemValueComparer : IEqualityComparer<AnalogOutputSystemValue>
{
    public static AnalogOutputSystemValueComparer Instance { get; } = new AnalogOutputSystemValueComparer();

    public bool Equals(AnalogOutputSystemValue? x, AnalogOutputSystemValue? y)
    {
        // Resolves to the static object.Equals, so two nulls compare equal and a single null
        // compares unequal.
        return Equals(x?.System, y?.System);
    }


    public int GetHashCode(AnalogOutputSystemValue obj)
    {
        return obj.System.GetHashCode();
    }
}
