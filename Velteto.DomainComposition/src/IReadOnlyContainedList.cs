using System.Waf.Foundation;

namespace Velteto.DomainComposition
{
    /// <summary>
    /// Read-only, observable view of a <see cref="ContainedList{T}"/>; covariant, so every contained list is an
    /// <c>IReadOnlyContainedList&lt;Composite&gt;</c>.
    /// </summary>
    /// <typeparam name="T">The type of the elements, derived from <see cref="Composite"/>.</typeparam>
    public interface IReadOnlyContainedList<out T> : IReadOnlyObservableList<T> where T : Composite
    {
    }
}
