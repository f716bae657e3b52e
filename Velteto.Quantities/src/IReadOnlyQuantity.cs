/*
 * Describes a read-only quantity: a value with its unit definition, unit factor, format, optional
 * multiplier, display values and texts, optional bounds and validation errors, with change and
 * error notifications from both inherited interfaces.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Velteto.Quantities;

public interface IReadOnlyQuantity : INotifyPropertyChanged, INotifyDataErrorInfo
{
    IReadOnlyList<ValidationResult> Errors { get; }

    UnitDefinitionBase Unit { get; }

    UnitFactor UnitFactor { get; }

    double Value { get; }

    UnitFormat Format { get; }

    bool CanChangeMultiplier { get; }

    Multiplier? Multiplier { get; }

    double DisplayValue { get; }

    string DisplayText { get; }

    double FullDisplayValue { get; }

    string FullDisplayText { get; }

    double? MinValue { get; }

    double? MaxValue { get; }

    IEnumerable<ValidationResult> GetErrors(string? propertyName);
}
