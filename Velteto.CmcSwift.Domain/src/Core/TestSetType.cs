namespace Velteto.CmcSwift.Domain.Core
{
    /// <summary>
    /// Test set models the domain knows. Every type before Cmc500 has no analog output options;
    /// TestSetCapability.GetCapability relies on this order.
    /// </summary>
    public enum TestSetType
    {
        Cmc256Plus,
        Cmc353,
        Cmc356,
        Cmc430,
        Cmc850,
        Cmc500
    }
}
