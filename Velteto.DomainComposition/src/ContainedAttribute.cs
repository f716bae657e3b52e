using System;

namespace Velteto.DomainComposition
{
    /// <summary>
    /// This attribute must be used in a custom property that returns a <see cref="Composite"/>.
    /// Only with this attribute the <see cref="ChildItem"/> to the <see cref="Composite"/> will be discovered during tree processing.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ContainedAttribute : Attribute
    {
    }
}
