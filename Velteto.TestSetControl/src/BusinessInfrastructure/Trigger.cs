/*
 * Abstract root shared by the basic and combined triggers; it adds no members.
 */
using Velteto.TestSetControl.Utils;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public abstract class Trigger: ITrigger
    {
        protected Trigger()
        {
        }
    }
}
