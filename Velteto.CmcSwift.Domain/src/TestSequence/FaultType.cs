namespace Velteto.CmcSwift.Domain.TestSequence
{
    /// <summary>
    /// Fault loop: one phase to neutral, two phases, or all three phases.
    /// </summary>
    public enum FaultType
    {
        L1N,
        L2N,
        L3N,
        L12,
        L23,
        L31,
        L123
    }
}
