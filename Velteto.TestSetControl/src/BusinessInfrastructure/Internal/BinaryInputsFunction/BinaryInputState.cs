/*
 * Immutable snapshot that pairs a binary input with whether it was closed when read. It is
 * returned by state queries and by the tracked-state lookup.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.BinaryInputsFunction
{
    internal class BinaryInputState : IBinaryInputState
    {
        public BinaryInputState(IBinaryInput binaryInput, bool isClosed)
        {
            this.BinaryInput = binaryInput;
            this.IsClosed = isClosed;
        }

        public IBinaryInput BinaryInput { get; }

        public bool IsClosed { get; }
    }
}
