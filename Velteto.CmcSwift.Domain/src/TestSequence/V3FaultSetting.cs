/*
 * Voltage fault setting: a fault voltage VF is expanded into a three-phase voltage output
 * according to the fault type. When attached, it links VF's amplitude to the first output, raising
 * the allowed maximum by √3 for phase-to-phase faults. The outputs are recomputed whenever VF's
 * amplitude or phase, or the nominal factor's Factor2, changes. The protected constructor lets a
 * derived class skip creating the voltage output and supply its own Outputs; index 0 must still be
 * the voltage tuple, because every method here reads Outputs[0].
 */
using Velteto.CmcSwift.Domain.Units;
using Velteto.DomainComposition;
using Velteto.Quantities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Waf.Foundation;

namespace Velteto.CmcSwift.Domain.TestSequence
{
    [DataContract]
    public class V3FaultSetting : FaultSettingCore
    {

        const double defaultValueVF = 0.17320508075688773;

        [DataMember]
        private readonly AnalogValue<MultiVolt> vF;

        public V3FaultSetting(bool isDeserializing) : this(isDeserializing, true) { }

        /// <summary>
        /// Stays empty when a derived class passes setOutputs false. Because Outputs is
        /// overridable, code here then reads the derived list.
        /// </summary>
        public override IReadOnlyList<IAnalogTuple> Outputs { get; } = Array.Empty<IAnalogTuple>();

        protected V3FaultSetting(bool isDeserializing, bool setOutputs) : base(isDeserializing)
        {
            vF = NewContained(new AnalogValue<MultiVolt>(isDeserializing, Properties.Resources.VF, double.NaN, 0));
            if (setOutputs)
            {
                Outputs = new IAnalogTuple[] { NewContained(new AnalogTuple<MultiVolt>(false, 3)) };
            }
        }

        V3FaultSetting() : this(true) { }

        [Contained]
        public IAnalogValue VF => vF;

        protected override void OnAttached()
        {
            base.OnAttached();
            FaultSetting.ApplyValue(IsDeserialized, vF.Amplitude,
                Outputs[0].Values[0].Amplitude, defaultValueVF, GetMaxVoltageFactor());
            VF.Amplitude.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(QuantityBase.Value))
                    UpdateFaultValues();
            };
            VF.Phase.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(QuantityBase.Value))
                    UpdateFaultValues();
            };
            // The weak subscription keeps the nominal factor from holding this setting alive. A
            // changed Factor2 alters the healthy-phase amplitude used in UpdateVoltageValues.
            WeakEvent.PropertyChanged.Add((INotifyPropertyChanged)VF.NominalFactor, (s, e) =>
            {
                if (e.PropertyName == nameof(UnitFactor2.Factor2))
                    UpdateFaultValues();
            });
            UpdateFaultValues();
        }

        public override void TryApplyValues(AnalogOutputSystemSetting setting)
        {
            base.TryApplyValues(setting);
            // A combined voltage/current setting also passes this check, since it derives from
            // this class.
            if (setting is not V3FaultSetting v3)
                return;
            AnalogValue.Apply(VF, v3.VF);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // The allowed VF maximum depends on the fault type, so it is recomputed here. An
            // output maximum of 300 gives 300 for L1N and about 519.6 for L12.
            if (e.PropertyName == nameof(FaultType))
            {
                VF.Amplitude.MaxValue = Outputs[0].Values[0].Amplitude.MaxValue * GetMaxVoltageFactor();
            }
        }

        private double GetMaxVoltageFactor()
        {
            return FaultType switch
            {
                FaultType.L12 or FaultType.L23 or FaultType.L31 => Math.Sqrt(3),
                _ => 1
            };
        }

        /// <summary>
        /// Shifting VF.Phase by the difference of the default shifts keeps phaseShift in
        /// UpdateVoltageValues unchanged. For example, VF at 0° under L1N becomes 30° under L12,
        /// and 30 − 30 still gives 0. The assignment can also fire the VF.Phase handler.
        /// </summary>
        public override void UpdateFaultValues(FaultType? previousFaultType = null)
        {
            if (previousFaultType is not null)
            {
                var oldPhaseShift = FaultSetting.DefaultPhaseShift(previousFaultType.Value);
                var newPhaseShift = FaultSetting.DefaultPhaseShift(FaultType);
                VF.Phase.Value = VF.Phase.Value - oldPhaseShift + newPhaseShift;
            }
            FaultSetting.UpdateVoltageValues(FaultType, Outputs[0].Values, VF);
        }
    }
}
