/*
 * Nine selection filters with implicit values 0 to 8; reordering the members changes their
 * numbers.
 */
namespace Velteto.TestSetControl.Core
{
    public enum ListSelectType : int
    {
        AllAssociated,
        UnlockedAssociated,
        LockedAssociated,
        AllUnassociated,
        UnlockedUnassociated,
        LockedUnassociated,
        AllAssociatedAny,
        UnlockedAssociatedAny,
        LockedAssociatedAny,
    }
}
