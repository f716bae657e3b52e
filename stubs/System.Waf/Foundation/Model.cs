// Stand-in for WAF (System.Waf.Foundation): Model and ValidatableModel, only the members the project calls.
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace System.Waf.Foundation;

/// <summary>Base of bindable objects: raises PropertyChanged when a property value changes.</summary>
[DataContract]
public abstract class Model : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>Sets the field and raises PropertyChanged; returns false when the value is equal to the old one.</summary>
    protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) { return false; }
        field = value;
        RaisePropertyChanged(propertyName);
        return true;
    }

    protected void RaisePropertyChanged([CallerMemberName] string? propertyName = null) => OnPropertyChanged(new PropertyChangedEventArgs(propertyName));

    protected virtual void OnPropertyChanged(PropertyChangedEventArgs e) => PropertyChanged?.Invoke(this, e);
}

/// <summary>
/// Model validated by DataAnnotations attributes and <see cref="IValidatableObject"/>. Errors are kept per member name
/// (an error without member names is an entity error, returned for a null or empty name).
/// </summary>
[DataContract]
public abstract class ValidatableModel : Model, INotifyDataErrorInfo
{
    private static readonly ValidationResult[] noErrors = [];
    private IReadOnlyList<ValidationResult> errors = noErrors;

    public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;

    public IReadOnlyList<ValidationResult> Errors => errors ?? noErrors;

    public bool HasErrors => Errors.Count > 0;

    public IEnumerable<ValidationResult> GetErrors(string? propertyName) => Errors.Where(x => string.IsNullOrEmpty(propertyName)
        ? !x.MemberNames.Any(y => !string.IsNullOrEmpty(y)) : x.MemberNames.Contains(propertyName));

    IEnumerable INotifyDataErrorInfo.GetErrors(string? propertyName) => GetErrors(propertyName);

    /// <summary>Validates all properties and the object; returns true when there are no errors.</summary>
    public bool Validate()
    {
        var results = new List<ValidationResult>();
        // The attributes are checked first; IValidatableObject.Validate runs when they all pass.
        Validator.TryValidateObject(this, new ValidationContext(this), results, validateAllProperties: true);
        SetErrors(results);
        return !HasErrors;
    }

    private void SetErrors(IReadOnlyList<ValidationResult> newErrors)
    {
        var oldErrors = Errors;
        bool hadErrors = oldErrors.Count > 0;
        errors = newErrors.Count > 0 ? newErrors : noErrors;
        bool changed = false;
        static IEnumerable<string> Names(ValidationResult x) => x.MemberNames.Any() ? x.MemberNames : [""];
        foreach (string name in oldErrors.Concat(newErrors).SelectMany(Names).Distinct())
        {
            if (!GetTexts(oldErrors, name).SequenceEqual(GetTexts(newErrors, name)))
            {
                changed = true;
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(name));
            }
        }
        if (hadErrors != HasErrors) { RaisePropertyChanged(nameof(HasErrors)); }
        if (changed) { RaisePropertyChanged(nameof(Errors)); }
    }

    private static IEnumerable<string?> GetTexts(IEnumerable<ValidationResult> list, string name) =>
        list.Where(x => x.MemberNames.Contains(name) || (name.Length == 0 && !x.MemberNames.Any())).Select(x => x.ErrorMessage);
}
