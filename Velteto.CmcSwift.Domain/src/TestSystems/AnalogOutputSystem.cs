/*
 * Groups one or more analog output signals into a system, wrapping each in a SystemSignal whose
 * unit types follow its signal type, and supplies a comparer that identifies systems by their
 * signals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Waf.Foundation;
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.CmcSwift.Domain.Units;
using Velteto.DomainComposition;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.TestSystems;

[DataContract]
public class AnalogOutputSystem : Composite
{
    [DataMember]
    private readonly ContainedList<SystemSignal> signals;
    public AnalogOutputSystem(bool isDeserializing, IReadOnlyList<IAnalogOutputSignal> signals)
        : base(isDeserializing)
    {
        this.signals = new(this);
        
        // When deserializing, the signals argument is ignored (the private constructor passes
        // null) and the list comes from stored data.
        if (!isDeserializing)
        {
            foreach (var signal in signals)
            {
                this.signals.Add(CreateSystemSignal(signal));
            }
        }

        // V signals get volt units; every other type, including I, gets ampere for all three unit
        // parameters.
        SystemSignal CreateSystemSignal(IAnalogOutputSignal signal) => signal.SignalType switch
        {
            SignalType.V => new SystemSignal<Volt, VoltSqr3, Volt3>(false, signal),
            _ => new SystemSignal<Ampere, Ampere, Ampere>(false, signal),

        };
    }

    private AnalogOutputSystem()
        : this(true, null)
    {
    }
    
    public IReadOnlyObservableList<SystemSignal> Signals => signals;
}

public sealed class AnalogOutputSystemComparer : IEqualityComparer<AnalogOutputSystem>
{
    public static AnalogOutputSystemComparer Instance { get; } = new AnalogOutputSystemComparer();

    /// <summary>
    /// Equal only when both are non-null and hold the same signals in the same order, so two nulls
    /// compare unequal.
    /// </summary>
    public bool Equals(AnalogOutputSystem x, AnalogOutputSystem y)
    {
        if (x != null && y != null)
        {
            return x.Signals.Select(z => z.Signal).SequenceEqual(y.Signals.Select(z => z.Signal));
        }

        return false;
    }

    public int GetHashCode(AnalogOutputSystem obj)
    {
        // Aggregate is seeded so a system with no signals hashes to zero. XOR ignores order, so
        // hashes agree whenever sequences are equal.
        return obj.Signals.Select(x => x.Signal.GetHashCode()).Aggregate(0, (result, next) => next ^ result);
    }
}
