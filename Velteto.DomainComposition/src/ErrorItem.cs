using System.ComponentModel.DataAnnotations;
using System.Waf.Foundation;

namespace Velteto.DomainComposition
{
    /// <summary>
    /// Represents an error from a <see cref="Composite"/>. Used to manage the Tree.
    /// </summary>
    /// <param name="Error">The validation error.</param>
    /// <param name="Source">The Source instance of the validation error.</param>
    /// <param name="Parent">The parent of the Source is needed to know the contained list/property. Needed for binding and filtering. Null if the Source is the root.</param>
    /// <param name="PropertyName">The name of the validatable property that holds the error. Needed for binding and field filtering. Null if the error is from a <see cref="ContainedList{T}"/>.</param>
    /// <param name="ContainedList">The instance of the contained list if the source is from a <see cref="Composite"/> contained list.</param>
    public sealed record ErrorItem(ValidatableModel Source, ValidationResult Error, Composite? Parent, string? PropertyName, IReadOnlyContainedList<Composite>? ContainedList = null);
}
