using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Runtime.Serialization;
using System.Waf.Foundation;

namespace Velteto.Quantities;

/// <summary>
/// A value in the base unit of a unit definition, shown in the definition's active unit with the format's multiplier.
/// The format is the active unit's named format given by the name, else its default format. Min/max limits and the
/// validation rules the quantity is in give its errors, under <see cref="DisplayText"/>. A new unit factor, or a
/// changed factor of it, keeps the value shown in the active unit and rescales <see cref="Value"/>.
/// </summary>
[DataContract]
public abstract class QuantityBase : ValidatableModel, IReadOnlyQuantity, IValidatableObject
{
    private readonly string? formatName;
    private readonly Action<double>? changedAction;
    private readonly List<QuantityValidationRule> rules = [];
    [DataMember(Name = "Value")]
    private double value;
    private double? minValue;
    private double? maxValue;
    private UnitFactor unitFactor = null!;
    private IWeakEventProxy? unitFactorProxy;
    /// <summary>
    /// Value in the active unit, kept so that a changed unit factor can restore it.
    /// </summary>
    private double unitValue;

    private protected QuantityBase(UnitDefinitionBase unit, double value, string? formatName, Action<double>? changedAction)
    {
        this.Unit = unit ?? throw new ArgumentNullException(nameof(unit));
        this.formatName = formatName;
        this.changedAction = changedAction;
        this.value = unit.Active!.CoerceValue(value);
        this.SetUnitFactorCore(new UnitFactor2());
        WeakEvent.PropertyChanged.Add(unit, this.UnitPropertyChanged);
    }

    public UnitDefinitionBase Unit { get; }

    public double Value
    {
        get => this.value;
        set
        {
            value = this.Unit.Active!.CoerceValue(value);
            if (this.value.Equals(value))
            {
                return;
            }

            this.value = value;
            this.UpdateUnitValue();
            this.RaisePropertyChanged(nameof(this.Value));
            this.RaiseDisplayChanged();
            this.Validate();
            foreach (QuantityValidationRule rule in this.rules.ToArray())
            {
                rule.ValidateOthers(this);
            }
            this.changedAction?.Invoke(value);
        }
    }

    public double? MinValue
    {
        get => this.minValue;
        set
        {
            if (this.SetProperty(ref this.minValue, value))
            {
                this.Validate();
            }
        }
    }

    public double? MaxValue
    {
        get => this.maxValue;
        set
        {
            if (this.SetProperty(ref this.maxValue, value))
            {
                this.Validate();
            }
        }
    }

    public UnitFactor UnitFactor
    {
        get => this.unitFactor;
        set
        {
            ArgumentNullException.ThrowIfNull(value);
            if (ReferenceEquals(this.unitFactor, value))
            {
                return;
            }

            this.SetUnitFactorCore(value);
            this.RaisePropertyChanged();
            this.ApplyUnitFactor();
        }
    }

    /// <summary>
    /// True while Value is rescaled because the unit factor changed.
    /// </summary>
    public bool IsApplyingNewUnitFactor { get; private set; }

    public UnitFormat Format => this.formatName is not null && this.Unit.Active!.NamedFormats.TryGetValue(this.formatName, out UnitFormat? format)
        ? format : this.Unit.Active!.Format;

    /// <summary>
    /// The multiplier comes from the format only, so it never changes with the value.
    /// </summary>
    public bool CanChangeMultiplier => false;

    public Multiplier Multiplier => this.Format.FixedMultiplier ?? Multiplier.None;

    Multiplier? IReadOnlyQuantity.Multiplier => this.Multiplier;

    public double DisplayValue
    {
        get => this.GetDisplayValue(this.value, out _);
        set => this.Value = this.Unit.Active!.UnitToBase(value * this.Multiplier.Factor, this.unitFactor);
    }

    /// <summary>
    /// The number as shown, without unit; setting it parses the text (FormatException when it is no number).
    /// </summary>
    public string DisplayText
    {
        get => this.FormatValue(this.value, false);
        set => this.DisplayValue = this.Format.Parse(value);
    }

    /// <summary>
    /// Value in the active unit, without the multiplier.
    /// </summary>
    public double FullDisplayValue => this.Unit.Active!.BaseToUnit(this.value, this.unitFactor);

    public string FullDisplayText => this.FormatValue(this.value, true);

    /// <summary>
    /// Another value (in base units) as this quantity shows it, with unit.
    /// </summary>
    public string GetFullDisplayText(double baseValue) => this.FormatValue(baseValue, true);

    /// <summary>
    /// Base units per active unit, e.g. 1/1000 for a primary unit of ratio 1000.
    /// </summary>
    private double ActiveUnitFactor => this.Unit.Active!.UnitToBase(1, this.unitFactor);

    public double GetDisplayValue(double baseValue, out Multiplier multiplier)
    {
        multiplier = this.Multiplier;
        return this.Unit.Active!.BaseToUnit(baseValue, this.unitFactor) / multiplier.Factor;
    }

    /// <summary>
    /// The format's resolution in the active unit (without multiplier).
    /// </summary>
    public double GetDisplayResolution() => this.Format.GetResolution(this.ActiveUnitFactor);

    /// <summary>
    /// The text of a value below MinValue or above MaxValue, else an empty string. NaN is never out of range.
    /// </summary>
    public string GetMinMaxError()
    {
        // A relative tolerance, so a limit typed in another unit or multiplier is not missed by a rounding error.
        if (this.minValue is double min && this.value < min - Math.Abs(min) * 1e-12)
        {
            return string.Format(CultureInfo.CurrentCulture, "The value must be at least {0}.", this.FormatValue(min, true));
        }
        if (this.maxValue is double max && this.value > max + Math.Abs(max) * 1e-12)
        {
            return string.Format(CultureInfo.CurrentCulture, "The value must be at most {0}.", this.FormatValue(max, true));
        }
        return "";
    }

    /// <summary>
    /// A new quantity of the same unit and format with this value, limits and unit factor; without the changed action
    /// and the validation rules.
    /// </summary>
    public QuantityBase Clone()
    {
        QuantityBase clone = this.CreateInstance(this.formatName);
        clone.SetUnitFactorCore(this.unitFactor);
        clone.value = this.value;
        clone.minValue = this.minValue;
        clone.maxValue = this.maxValue;
        clone.UpdateUnitValue();
        clone.Validate();
        return clone;
    }

    public override string ToString() => this.FullDisplayText;

    IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
    {
        string minMaxError = this.GetMinMaxError();
        if (minMaxError.Length > 0)
        {
            yield return new ValidationResult(minMaxError, [nameof(this.DisplayText)]);
        }
        foreach (QuantityValidationRule rule in this.rules)
        {
            foreach (string error in rule.Validate(validationContext))
            {
                yield return new ValidationResult(error, [nameof(this.DisplayText)]);
            }
        }
    }

    private protected abstract QuantityBase CreateInstance(string? formatName);

    internal void AddRule(QuantityValidationRule rule) => this.rules.Add(rule);

    internal void RemoveRule(QuantityValidationRule rule) => this.rules.Remove(rule);

    private string FormatValue(double baseValue, bool withUnit)
    {
        double displayValue = this.GetDisplayValue(baseValue, out Multiplier multiplier);
        return this.Format.Format(displayValue, multiplier, this.ActiveUnitFactor, withUnit ? this.Unit.Active : null);
    }

    private void SetUnitFactorCore(UnitFactor factor)
    {
        this.unitFactorProxy?.Remove();
        this.unitFactor = factor;
        this.unitFactorProxy = WeakEvent.PropertyChanged.Add(factor, this.UnitFactorPropertyChanged);
        this.UpdateUnitValue();
    }

    /// <summary>
    /// Rescales Value so that the value in the active unit stays. Where that value or the rescaled one is no finite
    /// number (e.g. a factor of 0), Value stays.
    /// </summary>
    private void ApplyUnitFactor()
    {
        double newValue = this.Unit.Active!.UnitToBase(this.unitValue, this.unitFactor);
        if (double.IsFinite(this.unitValue) && double.IsFinite(newValue))
        {
            this.IsApplyingNewUnitFactor = true;
            try
            {
                this.Value = newValue;
            }
            finally
            {
                this.IsApplyingNewUnitFactor = false;
            }
        }
        this.UpdateUnitValue();
        this.RaiseDisplayChanged();
    }

    private void UpdateUnitValue() => this.unitValue = this.Unit.Active!.BaseToUnit(this.value, this.unitFactor);

    private void RaiseDisplayChanged()
    {
        this.RaisePropertyChanged(nameof(this.DisplayValue));
        this.RaisePropertyChanged(nameof(this.DisplayText));
        this.RaisePropertyChanged(nameof(this.FullDisplayValue));
        this.RaisePropertyChanged(nameof(this.FullDisplayText));
    }

    private void UnitFactorPropertyChanged(object? sender, PropertyChangedEventArgs e) => this.ApplyUnitFactor();

    private void UnitPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(UnitDefinitionBase.Active))
        {
            this.UpdateUnitValue();
            this.RaisePropertyChanged(nameof(this.Format));
            this.RaisePropertyChanged(nameof(this.Multiplier));
            this.RaiseDisplayChanged();
            this.Validate();
        }
    }

    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        this.UpdateUnitValue();
        this.Validate();
    }
}
