namespace Velteto.CmcSwift.Domain.TestSetConfigs
{
    /// <summary>
    /// Contact mode of a binary input: potential-free, DC voltage or AC voltage.
    /// </summary>
    public enum BinaryContactType
    {
        Dry,
        Wet,
        AC
    }
}
