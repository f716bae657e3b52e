/*
 * Derives a neutral value for a three-channel setting as the phasor sum of the tuple's first three
 * channels, scaled by the output signal's residual factor. InitNeutralValue wires the
 * subscriptions once and runs a first computation. UpdateNeutralValue redoes the sum whenever a
 * channel's amplitude or phase changes, or either nominal factor of the first channel's signal
 * changes.
 */
using System.Numerics;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.CmcSwift.Domain.Units;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.TestSequence
{
    static class DirectSetting
    {
        public static IAnalogValue InitNeutralValue(AnalogOutputSystemSetting setting, IAnalogTuple tuple, IAnalogValue value)
        {
            var signal = setting.SignalMap[tuple.Values[0]];
            // Without a neutral nominal factor no neutral value is produced. Callers get null and
            // the passed value is left unwired.
            if (signal.NominalNFactor == null)
                return null;
            value.NominalFactor = signal.NominalNFactor;
            UpdateNeutralValue(value, setting, tuple);

            void PropertyChangedHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                UpdateNeutralValue(value, setting, tuple);
            }
            // Nominal factors are watched through weak subscriptions, while the channel quantities
            // below get ordinary handlers.
            System.Waf.Foundation.WeakEvent.PropertyChanged.Add(signal.NominalFactor, PropertyChangedHandler);
            System.Waf.Foundation.WeakEvent.PropertyChanged.Add(signal.NominalNFactor, PropertyChangedHandler);

            foreach (var val in tuple.Values)
            {
                val.Amplitude.PropertyChanged += (sender, e) =>
                                                 {
                                                     // Only changes of the numeric Value trigger a
                                                     // recompute. Other property notifications are
                                                     // ignored.
                                                     if (e.PropertyName == nameof(Quantity<MultiVolt>.Value))
                                                         UpdateNeutralValue(value, setting, tuple);
                                                 };
                val.Phase.PropertyChanged += (sender, e) => {
                                                 if (e.PropertyName == nameof(Quantity<MultiVolt>.Value))
                                                     UpdateNeutralValue(value, setting, tuple);
                                             };
            }

            return value;
        }

        private static void UpdateNeutralValue(IAnalogValue value, AnalogOutputSystemSetting setting, IAnalogTuple tuple)
        {
            var outputSignal = setting.GetSignal(tuple.Values[0]);
            // Indexes 0 to 2 are read, so the tuple must hold at least three values.
            Complex neutral = AnalogValue.ToComplex(tuple.Values[0]) + AnalogValue.ToComplex(tuple.Values[1]) + AnalogValue.ToComplex(tuple.Values[2]);
            value.Amplitude.Value = neutral.Magnitude * outputSignal.GetResidualFactor();
            // Complex.Phase is in radians, so it is converted to degrees before being stored.
            value.Phase.Value = QMath.ToDegree(neutral.Phase);
        }
    }
}
