namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Provides a way to access analog outputs calculation objects which can be used to arrange amplifiers to more complex signals.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This interface groups two <see cref="ISignal"/> objects of two amplifiers to a single analog output signal.
    /// The amplitude of the signal is the sum of both signal amplitudes. The phase angle of the signal arranges between the angles of the two signals.
    /// </para>
    /// <para>If the amplitudes of the signals are zero, the phase angle is zero, too.
    /// If the first signal is within the first half of a sinusoidal, the angle drives from zero to 90 degrees if the amplitude of the second signal drives from zero to maximum.
    /// Furthermore, the angle is always from -90 to 90 degree.
    /// </para><para>
    /// Use this interface to combine amplifiers:</para>
    /// <list type="bullet">
    /// <item>with equal amplitudes (100%, 50% on each signal)</item>
    /// <item>or at right angles to each other (90°, 0% on the primary signal and 100% on the secondary signal).</item>
    /// </list>
    /// <para>The property <see cref="SwitchOffAtZeroCrossing"/> is satisfied by the last setting of all settings.</para>
    /// </remarks>
    public interface IChannel
    {
        /// <summary>
        /// Gets the first state machine.
        /// </summary>
        ISignal Signal1 { get; }

        /// <summary>
        /// Gets the second state machine.
        /// </summary>
        ISignal Signal2 { get; }

        /// <summary>
        /// Defines how to calculate the network. 
        /// </summary>
        /// <value>enumeration defining the ratio between both input signals.</value>
        MixMode MixMode { get; set; }

        /// <summary>
        /// Indicates if the signals should be switched off, if both zero crossing events occured.
        /// </summary>
        bool SwitchOffAtZeroCrossing { get; set; }

        /// <summary>
        /// Indicates which channel should be observed for the zero crossing.
        /// </summary>
        IChannel ControllingZeroCrossingChannel { get; set; }
    }
}
