/*
 * Gives an object an optional parent, forming a chain ServiceLocator climbs.
 */
namespace Velteto.DomainComposition;

public interface IParentProvider
{
    IParentProvider? Parent { get; }
}
