using System;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    /// <summary>
    /// Even values indicates the occurrence of a particular error.
    /// </summary>
    [Flags]
    internal enum PrimaryStatusRegister : int
    {
        /// <summary>
        /// Flags enum: each bit points to a more detailed register, e.g. 0x0040 leads to
        /// GpsPtpErrors.
        /// </summary>
        None = 0x0000_0000,

        /// <summary>
        /// Error in communication with sub-board over RHS (dual port RAM interface)
        /// </summary>
        CommunicationErrors = 0x0000_0001,

        /// <summary>
        /// Internal firmware error. See logging for further infos.
        /// </summary>
        InternalErrors = 0x0000_0002,

        /// <summary>
        /// Overload of the voltage signal source on line LL1, LL2 LL3 or of the external amplifier LLX1
        /// </summary>
        VoltageGeneratorsOverload = 0x0000_0004,

        /// <summary>
        /// Overload of the current signal source on line LL4, LL5 LL6
        /// </summary>
        CurrentGeneratorsOverload = 0x0000_0008,

        /// <summary>
        /// The voltage amplifier is too hot.
        /// </summary>
        VoltageGeneratorsOvertemperature = 0x0000_0010,

        /// <summary>
        /// The current amplifier is too hot.
        /// </summary>
        CurrentGeneratorsOvertemperature = 0x0000_0020,

        /// <summary>
        /// Error during GPS PTP synchronization see error flags <see cref="GpsPtpErrors"/>.
        /// </summary>
        GpsPtpErrors = 0x0000_0040,

        /// <summary>
        /// An input is overloaded.
        /// </summary>
        InputsOverload = 0x0000_0080,

        /// <summary>
        /// An external current amplifier is in use it is over temperature.
        /// </summary>
        CurrentAmplifierErrors = 0x0000_0100,

        /// <summary>
        /// Error during IRIG-B synchronization see error flags <see cref="IrigBErrors"/>.
        /// </summary>
        IrigBErrors = 0x0000_0200,
    }
}
