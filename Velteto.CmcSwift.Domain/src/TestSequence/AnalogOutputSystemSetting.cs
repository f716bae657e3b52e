/*
 * Base for analog output settings. When attached, each output tuple is paired by position with a
 * signal of the system found through the service locator. That gives every value its nominal
 * factor, a starting amplitude and display limits, and fills the value-to-signal map that
 * GetSignal reads. When the setting has exactly one voltage and one current output, it keeps one
 * power per voltage channel, plus a sum for three channels, and recomputes them whenever an
 * amplitude or phase display value changes. LoadPreviousOutputs lets a subclass that opts in take
 * over the amplitudes and phases of the setting it replaces.
 */
using System.Runtime.Serialization;
using System.Waf.Foundation;
using Velteto.DomainComposition;
using System.Linq;
using Velteto.CmcSwift.Domain.Core;
using System.Numerics;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.CmcSwift.Domain.TestSystems;
using System.Collections.Generic;
using System;
using System.ComponentModel;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.TestSequence;

[DataContract]
public abstract class AnalogOutputSystemSetting : Composite
{
    protected AnalogOutputSystemSetting(bool isDeserializing) : base(isDeserializing)
    {
    }

    public abstract IReadOnlyList<IAnalogTuple> Outputs { get; }

    public abstract void TryApplyValues(AnalogOutputSystemSetting setting);

    public IReadOnlyList<PowerValue> Powers { get; private set; } = Array.Empty<PowerValue>();

    public PowerValue? PowerSum { get; private set; }

    /// <summary>
    /// Subclasses return true to let LoadPreviousOutputs copy values; with the default false that
    /// call does nothing.
    /// </summary>
    protected virtual bool CanLoadPreviousOutputs => false;

    private protected AnalogOutputChangedService? AnalogOutputChangedService { get; private set; }

    /// <summary>
    /// Keyed by value instance and filled in OnAttached, where Dictionary.Add throws if a value
    /// appears twice.
    /// </summary>
    private readonly Dictionary<IAnalogValue, SystemSignal> signalMap = new();
    internal IReadOnlyDictionary<IAnalogValue, SystemSignal> SignalMap => signalMap!;

    /// <summary>
    /// Throws KeyNotFoundException for a value that was not mapped in OnAttached, so only values
    /// from Outputs of an attached setting work here.
    /// </summary>
    public IAnalogOutputSignal GetSignal(IAnalogValue outputValue) => signalMap[outputValue].Signal;

    public void LoadPreviousOutputs(IReadOnlyList<IAnalogTuple> previousOutputs)
    {
        if (!CanLoadPreviousOutputs)
        {
            return;
        }

        // Positions are matched by index and the previous list supplies the counts, so this
        // setting needs at least as many outputs, and as many values per output, as the one it
        // replaces.
        for (var outputIndex = 0; outputIndex < previousOutputs.Count; outputIndex++)
        {
            var previousOutput = previousOutputs[outputIndex];
            var output = this.Outputs[outputIndex];
            for (var valueIndex = 0; valueIndex < previousOutput.Values.Count; valueIndex++)
            {
                var previousOutputValue = previousOutput.Values[valueIndex];
                var outputValue = output.Values[valueIndex];
                outputValue.Amplitude.Value = previousOutputValue.Amplitude.Value;
                outputValue.Phase.Value = previousOutputValue.Phase.Value;
            }
        }
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        this.AnalogOutputChangedService = ServiceLocator.Get<AnalogOutputChangedService>(this);
        var system = ServiceLocator.Get<AnalogOutputSystem>(this);

        // Signal i feeds Outputs[i], so Outputs needs at least as many entries as the system has
        // signals.
        foreach (var (signal, i) in system.Signals.Select((x, i) => (x, i)))
        {
            var displayMax = signal.Signal.Config.GetMaxRmsOutput();
            foreach (var outputValue in this.Outputs[i].Values)
            {
                signalMap.Add(outputValue, signal);
                outputValue.NominalFactor = signal.NominalFactor;
                // An amplitude that is still NaN, as new tuples create it, starts at the nominal
                // Factor2; an amplitude that is already set is kept.
                if(double.IsNaN(outputValue.Amplitude.Value)) outputValue.Amplitude.Value = signal.NominalFactor.Factor2;
                
                // Limits are symmetric around zero, e.g. a max RMS of 300 gives -300..300.
                outputValue.Amplitude.MinValue = -displayMax;
                outputValue.Amplitude.MaxValue = displayMax;
            }
        }

        if (signalMap.Count == 0) throw new InvalidOperationException("Empty signal map: inconsistent data");

        // Power needs exactly one voltage and one current output, each identified by the signal of
        // its first value; any other layout leaves Powers empty and PowerSum null.
        if (Outputs.Count == 2)
        {
            var vOutput = Outputs.FirstOrDefault(x => GetSignal(x.Values[0]).SignalType == SignalType.V);
            var iOutput = Outputs.FirstOrDefault(x => GetSignal(x.Values[0]).SignalType == SignalType.I);
            if (vOutput is not null && iOutput is not null)
            {
                var powers = new PowerValue[vOutput.Values.Count];
                for (var i = 0; i < powers.Length; i++)
                {
                    powers[i] = new PowerValue();
                }

                Powers = powers;

                // PowerSum exists only for three channels, and UpdatePowers relies on that when it
                // dereferences it.
                if (Powers.Count == 3) PowerSum = new PowerValue();

                foreach (var modelValue in vOutput.Values.Concat(iOutput.Values))
                {
                    modelValue.Amplitude.PropertyChanged += OnOutputValuePropertyChanged;
                    modelValue.Phase.PropertyChanged += OnOutputValuePropertyChanged;
                }

                this.UpdatePowers();
            }
        }
    }

    private void UpdatePowers()
    {
        // Powers is filled only when OnAttached found both outputs, so the First calls below
        // always find a match.
        if (!this.Powers.Any()) return;

        var vOutput = this.Outputs.First(x => GetSignal(x.Values[0]).SignalType == SignalType.V);
        var iOutput = this.Outputs.First(x => GetSignal(x.Values[0]).SignalType == SignalType.I);

        // Uses FullDisplayValue rather than Value, so powers follow the displayed quantities.
        Complex ToDisplayComplex(IAnalogValue x)
            => Complex.FromPolarCoordinates(x.Amplitude.FullDisplayValue, x.Phase.FullDisplayValue.ToRadian());

        // Each channel power is V times the conjugate of I, e.g. V = 100∠0° and I = 5∠-30° give
        // 500∠30°.
        for (var i = 0; i < vOutput.Values.Count; i++)
        {
            Powers[i]
                .Apply(ToDisplayComplex(vOutput.Values[i]) * Complex.Conjugate(ToDisplayComplex(iOutput.Values[i])));
        }

        if (this.Powers.Count == 3)
        {
            this.PowerSum!.Apply(this.Powers[0].ToComplex() + this.Powers[1].ToComplex() +
                                 this.Powers[2].ToComplex());
        }
    }

    private void OnOutputValuePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Only display value changes trigger a recompute; other property notifications are
        // ignored.
        if (e.PropertyName == "DisplayValue")
        {
            UpdatePowers();
        }
    }
}
