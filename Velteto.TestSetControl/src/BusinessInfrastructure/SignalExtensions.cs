using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Utils;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Some convenience methods for working with ISignal
    /// </summary>
    public static class SignalExtensions
    {
        /// <summary>
        /// Get the signal form as IDCSignalForm. If the signal does not have the corresponding form, null is returned.
        /// </summary>
        public static IDCSignalForm DCForm(this ISignal signal) => signal.SignalForm as IDCSignalForm;
        /// <summary>
        /// Get the signal form as ISinusSignalForm. If the signal does not have the corresponding form, null is returned.
        /// </summary>
        public static ISinusSignalForm SinusForm(this ISignal signal) => signal.SignalForm as ISinusSignalForm;
        /// <summary>
        /// Get the signal form as ISquareSignalForm. If the signal does not have the corresponding form, null is returned.
        /// </summary>
        public static ISquareSignalForm SquareForm(this ISignal signal) => signal.SignalForm as ISquareSignalForm;
        /// <summary>
        /// Get the signal form as IPeriodicUserSignalForm. If the signal does not have the corresponding form, null is returned.
        /// </summary>
        public static IPeriodicUserSignalForm PeriodicUserForm(this ISignal signal) => signal.SignalForm as IPeriodicUserSignalForm;
        /// <summary>
        /// Get the signal form as ITransientUserSignalForm. If the signal does not have the corresponding form, null is returned.
        /// </summary>
        public static ITransientUserSignalForm TransientUserForm(this ISignal signal) => signal.SignalForm as ITransientUserSignalForm;
        /// <summary>
        /// Get the signal form as IExponentialSignalForm. If the signal does not have the corresponding form, null is returned.
        /// </summary>
        public static IExponentialSignalForm ExponentialForm(this ISignal signal) => signal.SignalForm as IExponentialSignalForm;
        /// <summary>
        /// Get the signal form as IHarmonicsSignalForm. If the signal does not have the corresponding form, null is returned.
        /// </summary>
        public static IHarmonicsSignalForm HarmonicsForm(this ISignal signal) => signal.SignalForm as IHarmonicsSignalForm;
        /// <summary>
        /// Get the signal form as ITriangleSignalForm. If the signal does not have the corresponding form, null is returned.
        /// </summary>
        public static ITriangleSignalForm TriangleForm(this ISignal signal) => signal.SignalForm as ITriangleSignalForm;

        /// <summary>
        /// Set the amplitude of the signal form. This works regardless of the signal form.
        /// </summary>
        /// <param name="amplitude"></param>
        public static ISignal SetAmplitude(this ISignal signal, double amplitude)
        {
            // We can safely assume all forms have an amplitude
            signal.SignalForm.Amplitude = amplitude;
            // Returns the same signal so setters can be chained, e.g.
            // signal.SetAmplitude(1).SetFrequency(50).
            return signal;
        }

        /// <summary>
        /// Set the frequency of a signal form. This only works for forms with a frequency property and for TransientUser it sets the sampling rate instead.
        /// </summary>
        public static ISignal SetFrequency(this ISignal signal, double frequency)
        {
            // Forms not listed, such as DC or exponential, are left unchanged without any error.
            switch (signal.SignalForm)
            {
                case ISinusSignalForm{} form:
                    form.Frequency = frequency;
                    break;
                case ISquareSignalForm{} form:
                    form.Frequency = frequency;
                    break;
                case ITriangleSignalForm{} form:
                    form.Frequency = frequency;
                    break;
                case IHarmonicsSignalForm{} form:
                    form.Frequency = frequency;
                    break;
                case IPeriodicUserSignalForm{} form:
                    form.Frequency = frequency;
                    break;
                // This form takes a sampling rate, stored as the reciprocal of the value given: 50
                // gives 0.02.
                case ITransientUserSignalForm{} form:
                    // A frequency of 0 yields positive infinity rather than an exception, since
                    // this is double division.
                    form.SamplingRate = 1D / frequency;
                    break;
            }

            return signal;
        }

        /// <summary>
        /// Set the phase of a signal form. This only works for forms with a phase property.
        /// </summary>
        public static ISignal SetPhase(this ISignal signal, double phase)
        {
            // Forms not listed, such as DC, exponential or transient user, are left unchanged
            // without any error.
            switch (signal.SignalForm)
            {
                case ISinusSignalForm{} form:
                    form.Phase = phase;
                    break;
                case ISquareSignalForm{} form:
                    form.Phase = phase;
                    break;
                case ITriangleSignalForm{} form:
                    form.Phase = phase;
                    break;
                case IHarmonicsSignalForm{} form:
                    form.Phase = phase;
                    break;
                case IPeriodicUserSignalForm{} form:
                    form.Phase = phase;
                    break;
                // This case also accepts ICpolSignalForm, which SetFrequency does not handle.
                case ICpolSignalForm polForm:
                    polForm.Phase = phase;
                    break;
            }

            return signal;
        }

    }
}
