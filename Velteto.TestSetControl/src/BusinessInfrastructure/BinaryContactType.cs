namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Identifies the type of electrical signal of a binary input
    /// </summary>
    /// <remarks>
    /// Depending on the test set model, binary input contacts may be capable to
    /// be switched between selectable "Contact Modes", which differ in
    /// electrical properties, such as, current limitation, and digital
    /// filtering. This enum defines the binary contact types corresponding to
    /// the available contact modes.
    /// </remarks>
    public enum BinaryContactType
    {
        /// <summary>
        /// Undefined is the default value (0), so a binary input that was never set reads as
        /// Undefined rather than Dry.
        /// </summary>
        Undefined = 0,
        Dry,
        Wet,
        AC
    }
}
