/*
 * Abstract base that holds the binary input shared by the event and state triggers; the input is
 * fixed at construction.
 */
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Utils;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public abstract class BinaryTrigger : BasicTrigger
    {
        protected BinaryTrigger(IBinaryInput binaryInput)
        {
            BinaryInput = binaryInput;
        }

        public IBinaryInput BinaryInput { get; }
    }
}
