/*
 * Creates one amplitude-phase value per channel, named L for a single channel and L1, L2, L3 for
 * three. Each starts with a NaN amplitude and the default phase for its index. Deserialization
 * skips this and leaves the list to stored data.
 */
using System.Runtime.Serialization;
using Velteto.CmcSwift.Domain.Core;
using Velteto.DomainComposition;
using Velteto.Quantities;
using System.Collections.Generic;
using Velteto.CmcSwift.Domain.Units;

namespace Velteto.CmcSwift.Domain.TestSequence;

[DataContract]
public class AnalogTuple<T> : Composite, IAnalogTuple where T : UnitDefinition<T>, new()
{
    [DataMember] private readonly ContainedList<AnalogValue<T>> values;

    public AnalogTuple(bool isDeserializing, int channelsCount)
        : base(isDeserializing)
    {
        this.values = new ContainedList<AnalogValue<T>>(this);
        if (!isDeserializing)
        {
            for (var i = 0; i < channelsCount; i++)
            {
                this.values.Add(new AnalogValue<T>(isDeserializing, "L" + (channelsCount > 1 ? (i + 1).ToString() : ""), double.NaN, PhaseValues.Default[i]));
            }
        }
    }

    private AnalogTuple() : this(true, 0)
    {
        
    }
    
    

    public IReadOnlyList<IAnalogValue> Values => this.values;
}
