/*
 * Reshapes an analog output setting into rows, one per phase, with one amplitude and phase pair
 * per output, and keeps the displayed text current. SecondaryOutputValuesModel rebuilds its whole
 * row list whenever the setting changes, while each SecondaryOutputValue listens weakly to its two
 * quantities and reformats its strings when their Value changes. Units are read once at
 * construction, so only the numbers update live.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Waf.Foundation;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Applications.DataModels;

public sealed class SecondaryOutputValuesModel : OutputValuesModelCore
{
    #region Fields
    
    private IReadOnlyList<SecondaryOutputItem> items;

    #endregion Fields

    #region Properties

    public IReadOnlyList<SecondaryOutputItem> Items
    {
        get => items;
        private set => SetProperty(ref items, value);
    }

    #endregion Properties

    #region Constructors

    public SecondaryOutputValuesModel(AnalogOutputSystemValue systemValue) : base(systemValue)
    {
        items = CreateItems();
    }

    #endregion Constructors

    #region Methods

    protected override void OnSettingsChanged() => Items = CreateItems();

    /// <summary>
    /// Rows come from the first output's values; for row i every output contributes its i-th
    /// amplitude and phase. Two outputs with three values each give three rows of two values.
    /// Outputs must be non-empty, and each output needs at least as many values as the first.
    /// </summary>
    private IReadOnlyList<SecondaryOutputItem> CreateItems()
    {
        var s = AnalogOutputSystemValue.Setting.Outputs[0];
        return s.Values.Select((x, i) => new SecondaryOutputItem(
                    x.Name,
                    AnalogOutputSystemValue.Setting.Outputs
                        .Select(y => new SecondaryOutputValue(y.Values[i].Amplitude, y.Values[i].Phase))
                        .ToArray()
                ))
            .ToArray();
    }

    #endregion Methods
}

/// <summary>
/// One row: the name taken from the first output and one value per output, in output order.
/// </summary>
public sealed record SecondaryOutputItem(string PhaseName, IReadOnlyList<SecondaryOutputValue> Values);

public sealed class SecondaryOutputValue : Model
{
    #region Fields

    /// <summary>
    /// Kept so the change handlers can reformat the current number.
    /// </summary>
    private readonly QuantityBase amplitude;
    private readonly QuantityBase phase;
    private string amplitudeValue;
    private string phaseValue;

    #endregion Fields

    #region Properties

    public string AmplitudeValue
    {
        get => amplitudeValue;
        private set => SetProperty(ref amplitudeValue, value);
    }

    public string AmplitudeUnit { get; }
    
    public string PhaseValue
    {
        get => phaseValue;
        private set => SetProperty(ref phaseValue, value);
    }

    public string PhaseUnit { get; }
    #endregion Properties

    #region Constructors

    public SecondaryOutputValue(QuantityBase amplitude, QuantityBase phase)
    {
        this.amplitude = amplitude;
        this.phase = phase;

        amplitudeValue = FormatAmplitude(amplitude);
        // Only the first entry of the unit's Units list supplies the label.
        AmplitudeUnit = amplitude.Unit.Units[0].Text;
        // Phase goes through the same formatter, so it gets two decimals unless its unit is the
        // multi-ampere one.
        phaseValue = FormatAmplitude(phase);
        PhaseUnit = phase.Unit.Units[0].Text;

        WeakEvent.PropertyChanged.Add(amplitude, AmplitudePropertyChanged);
        WeakEvent.PropertyChanged.Add(phase, PhasePropertyChanged);
    }

    #endregion Constructors

    #region Event Handlers

    private void AmplitudePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Other property changes on the quantity are ignored here.
        if (e.PropertyName == nameof(QuantityBase.Value))
        {
            AmplitudeValue = FormatAmplitude(amplitude);
        }
    }

    private void PhasePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(QuantityBase.Value))
        {
            PhaseValue = FormatAmplitude(phase);
        }
    }

    private static string FormatAmplitude(QuantityBase value)
    {
        // Three decimals for the multi-ampere unit and two for every other unit, so 1.23456
        // becomes "1.235" or "1.23".
        var format = value.Unit == UnitDefinition<Velteto.CmcSwift.Domain.Units.MultiAmpere>.Instance ? "F3" : "F2";

        // Formats with the current culture, so the decimal separator follows the user's regional
        // settings.
        return value.Value.ToString(format, System.Globalization.CultureInfo.CurrentCulture);
    }

    #endregion Event Handlers
}
