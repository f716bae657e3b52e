namespace Velteto.DomainComposition
{
    /// <summary>
    /// Represents an internal child of a <see cref="Composite"/>. Used to manage the Tree.
    /// </summary>
    /// <param name="Instance">The instance of the internal child.</param>
    /// <param name="Parent">The parent of the internal child is needed to know the direction in the tree.</param>
    /// <param name="PropertyName">The name of the property that holds the internal child. Needed for binding and error filtering. Null if the children comes from <see cref="IReadOnlyContainedList{T}"/>.</param>
    /// <param name="ContainedList">The instance of the contained list if the internal child comes from <see cref="IReadOnlyContainedList{T}"/></param>
    public sealed record ChildItem(Composite Instance, Composite? Parent, string? PropertyName, IReadOnlyContainedList<Composite>? ContainedList = null);
}
