/*
 * A marker interface with no members, used as the element type of the trigger lists.
 */
namespace Velteto.TestSetControl.Utils
{
    public interface ITrigger
    {
    }
}
