namespace Velteto.CmcSwift.Domain.Core
{
    /// <summary>
    /// Kind of an analog output signal: voltage or current.
    /// </summary>
    public enum SignalType
    {
        V,
        I
    }
}
