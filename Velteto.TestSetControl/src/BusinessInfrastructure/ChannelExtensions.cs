using Velteto.TestSetControl.Core;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Provides convenience methods to configure <see cref="IChannel"/> objetcts.
    /// </summary>
    public static class ChannelExtensions
    {

        /// <summary>
        /// Defines the amplitude (in Volt or Ampere depending on the specified amplifier) of the first output signal of a specific channel (<see cref="IChannel.Signal1"/>).
        /// </summary>
        /// <param name="amplitude">Value in Volt or Ampere depending on the specified amplifier.</param>
        public static IChannel SetAmplitude(this IChannel channel, double amplitude)
        {
            // Changes Signal1 only. Each method returns the channel so calls can be chained.
            channel.Signal1.SignalForm.Amplitude = amplitude;
            return channel;
        }

        /// <summary>
        /// Defines the phase offset relative to the physical reference signal.
        /// </summary>
        /// <param name="phase">Phase in degree. Valid range: [-360; +360]</param>
        public static IChannel SetPhase(this IChannel channel, double phase)
        {
            channel.Signal1.SetPhase(phase);
            return channel;
        }

        /// <summary>
        /// Defines the frequency of signal1 (i.e. <see cref="SignalFormSRampAux.Frequency"/>).
        /// </summary>
        /// <param name="frequency">The frequency in Hertz (Hz)</param>
        public static IChannel SetFrequency(this IChannel channel, double frequency)
        {
            channel.Signal1.SetFrequency(frequency);
            return channel;
        }

        /// <summary>
        /// Defines the amplitudes of all signals that are optionally started by <see cref="IChannel.Start"/> or
        /// <see cref="IAnalogOutputs.Start"/>.
        /// </summary>
        /// <remarks>
        /// Setting <paramref name="mixMode"/> to <see cref="MixMode.Sum"/> sums the amplitudes of all signals,
        /// that means the output of all enabled signals at a time cannot exceed the amplitude of <see cref="IChannel.Signal1"/>.
        /// Other mix modes can lead to individually higher amplitudes.
        /// </remarks>
        /// <param name="mixMode">Mix mode, see <see cref="MixMode"/> for more information.</param>
        public static IChannel SetMixMode(this IChannel channel, MixMode mixMode)
        {
            channel.MixMode = mixMode;
            return channel;
        }

        /// <summary>
        /// Ensures that the current channel is switched off after an internal delay when the specified <paramref name="referenceChannel"/> reaches zero crossing.
        /// </summary>
        /// <param name="referenceChannel">One of the two channels of the analog outputs.</param>
        /// <remarks>
        /// This option does not require an explicit setting of a global start state, because it uses triggers connected to the
        /// outputs which start triggers subsequently.
        /// </remarks>
        public static IChannel SetSwitchOffAtZeroCross(this IChannel channel, IChannel referenceChannel)
        {
            // Sets the reference channel before the flag, so the reference is in place when the
            // switch-off takes effect.
            channel.ControllingZeroCrossingChannel = referenceChannel;
            channel.SwitchOffAtZeroCrossing = true;
            return channel;
        }
    }
}
