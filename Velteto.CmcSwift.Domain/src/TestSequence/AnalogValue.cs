/*
 * Pairs an amplitude quantity in unit T with a phase in degrees and reports each change by name
 * through the change service fetched on attach. A negative amplitude is folded into a positive one
 * with the phase turned by 180 degrees. The static helpers read, convert and write any
 * IAnalogValue.
 */
using System.Numerics;
using System.Runtime.Serialization;
using Velteto.CmcSwift.Domain.Core;
using Velteto.DomainComposition;
using Velteto.Quantities;
using Velteto.CmcSwift.Domain.Units;

namespace Velteto.CmcSwift.Domain.TestSequence;

[DataContract]
public class AnalogValue<T> : Composite, IAnalogValue where T : UnitDefinition<T>, new()
{
    [DataMember] private readonly string name;

    public AnalogValue(bool isDeserializing, string name, double initAmplitude, double initPhase) : base(isDeserializing)
    {
        this.name = name;
        this.amplitude = new Quantity<T>(initAmplitude, changedAction: this.AmplitudeChanged);
        this.phase = new Quantity<Degree>(initPhase, changedAction: this.PhaseChanged);
    }

    private AnalogValue() : this(true, default!, 0, 0)
    {}

    public string Name => name;

    [DataMember] private readonly Quantity<T> amplitude;

    public QuantityBase Amplitude => amplitude;

    [DataMember] private readonly Quantity<Degree> phase;

    public QuantityBase Phase => phase;

    /// <summary>
    /// The owning setting sets this when it attaches.
    /// </summary>
    public UnitFactor NominalFactor
    {
        get => Amplitude.UnitFactor;
        set => Amplitude.UnitFactor = value;
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        analogOutputChangedService = ServiceLocator.Get<AnalogOutputChangedService>(this);
    }

    private void AmplitudeChanged(double newValue)
    {
        // Example: -5 at 10° becomes 5 at 190°; the phase is not wrapped, and no change is raised
        // for the negative value itself.
        if (this.Amplitude.Value < 0)
        {
            this.Amplitude.Value = -this.Amplitude.Value;
            this.Phase.Value += 180;
        }
        else
        {
            this.analogOutputChangedService?.RaiseChanged(this, this.Name, this.Amplitude);
        }
    }

    private void PhaseChanged(double newValue)
    {
        this.analogOutputChangedService?.RaiseChanged(this, this.Name, this.Phase);
    }

    public override string ToString() => $"{nameof(AnalogValue)}: {Amplitude} @ {Phase}";
    private AnalogOutputChangedService? analogOutputChangedService;
}

public static class AnalogValue
{
    /// <summary>
    /// Lets callers write var (amplitude, phase) = value.
    /// </summary>
    public static void Deconstruct(this IAnalogValue value, out double amplitude, out double phase)
    {
        amplitude = value.Amplitude.Value;
        phase = value.Phase.Value;
    }

    public static (double amplitude, double phase) ToValues(this IAnalogValue value) =>
        new(value.Amplitude.Value, value.Phase.Value);

    /// <summary>
    /// Uses raw Value, whereas the power calculation in settings uses display values.
    /// </summary>
    public static Complex ToComplex (this IAnalogValue value) =>
        Complex.FromPolarCoordinates(value.Amplitude.Value, value.Phase.Value.ToRadian());

    public static void Apply(this IAnalogValue value, IAnalogValue valueToApply) =>
        Apply(value, valueToApply.Amplitude.Value, valueToApply.Phase.Value);

    /// <summary>
    /// A null phase leaves the current phase untouched; the amplitude is written first.
    /// </summary>
    public static void Apply(this IAnalogValue value, double amplitude, double? phase = null)
    {
        value.Amplitude.Value = amplitude;
        if (phase != null)
        {
            value.Phase.Value = phase.Value;
        }
    }
}
