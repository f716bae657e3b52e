namespace Velteto.CmcSwift.Domain.Core
{
    /// <summary>
    /// What the analog inputs slot of the test set is used as.
    /// </summary>
    public enum AnalogInputsOption
    {
        BinaryInputs,
        AnalogInputs
    }
}
