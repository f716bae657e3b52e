/*
 * Represents one state of a test sequence: a frequency with its limits, plus the analog and binary
 * output values the state owns. Frequency changes are reported to an AnalogOutputChangedService
 * that the state resolves once it is attached.
 */
using System.Runtime.Serialization;
using Velteto.CmcSwift.Domain.Properties;
using Velteto.CmcSwift.Domain.TestSystems;
using Velteto.CmcSwift.Domain.Units;
using Velteto.DomainComposition;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.TestSequence;

[DataContract]
public class State : Composite
{
    [DataMember] private readonly Quantity<Hertz> frequency;
    [DataMember] private readonly ContainedList<AnalogOutputSystemValue> analogOutputSystemValues;
    [DataMember] private readonly ContainedList<BinaryOutputValue> binaryOutputValues;
    private AnalogOutputChangedService? analogOutputChangedService;

    public State(bool isDeserializing)
        : base(isDeserializing)
    {
        // Starts at 50 Hz within the range 1 to 550 and calls FrequencyChanged on each change.
        frequency = new Quantity<Hertz>(50, (string?)null, FrequencyChanged)
        {
            MinValue = 1,
            MaxValue = 550
        };
        analogOutputSystemValues = new ContainedList<AnalogOutputSystemValue>(this);
        binaryOutputValues = new ContainedList<BinaryOutputValue>(this);
        ServiceLocator.Add(this, this);
    }

    private State()
        : this(true)
    {
    }

    public Quantity<Hertz> Frequency
    {
        get { return frequency; }
    }

    public ContainedList<AnalogOutputSystemValue> AnalogOutputSystemValues
    {
        get { return analogOutputSystemValues; }
    }

    public ContainedList<BinaryOutputValue> BinaryOutputValues
    {
        get { return binaryOutputValues; }
    }

    /// <summary>
    /// Sequence calls this for each analog output system and merges the results into
    /// AnalogOutputSystemValues.
    /// </summary>
    internal AnalogOutputSystemValue CreateValue(AnalogOutputSystem system)
    {
        return NewContained(new AnalogOutputSystemValue(false, system));
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        analogOutputChangedService = ServiceLocator.Get<AnalogOutputChangedService>(this);
    }

    private void FrequencyChanged(double newValue)
    {
        // Before OnAttached the service is null, so frequency changes made before then are not
        // reported.
        analogOutputChangedService?.RaiseChanged(this, Resources.Frequency, Frequency);
    }
}
