namespace Velteto.TestSetControl.Core
{
    /// <summary>
    /// Voltage is 0 and Current is 1.
    /// </summary>
    public enum SignalType : int
    {
        /// <summary>
        /// Voltage signal.
        /// </summary>
        Voltage = 0,
        /// <summary>
        /// Current signal.
        /// </summary>
        Current = 1
    }
}
