/*
 * A trigger on an event of a binary input; it carries only that input.
 */
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Utils;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public class BinaryEventTrigger : BinaryTrigger
    {
        public BinaryEventTrigger(IBinaryInput binaryInput) : base(binaryInput)
        {
        }
    }
}
