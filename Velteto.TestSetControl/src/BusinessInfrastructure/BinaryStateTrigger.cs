/*
 * A binary-input trigger that also records whether the input's state is closed.
 */
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Utils;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public class BinaryStateTrigger : BinaryTrigger
    {
        public BinaryStateTrigger(IBinaryInput binaryInput, bool isClosed) : base(binaryInput)
        {
            IsClosed = isClosed;
        }

        public bool IsClosed { get; }
    }
}
