/*
 * Pairs a binary input with whether its contact is closed.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public interface IBinaryInputState
    {
        IBinaryInput BinaryInput { get; }
        bool IsClosed { get; }
    }
}
