/*
 * Abstract base with no members; its protected constructor lets only derived types create
 * instances.
 */
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    internal abstract class Command
    {
        protected Command()
        {
        }
    }
}
