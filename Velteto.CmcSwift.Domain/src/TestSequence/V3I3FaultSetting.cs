/*
 * Combined fault setting: it drives a three-phase voltage output from the inherited VF and a
 * three-phase current output from IF. VF and IF are coupled through DiffPhase, which is not
 * serialized and is rebuilt on attach. The rule VF.Phase − IF.Phase = DiffPhase is kept by moving
 * the other phase whenever one changes. Outputs holds the voltage tuple at index 0 for the base
 * class and the current tuple at index 1.
 */
using Velteto.CmcSwift.Domain.Units;
using Velteto.DomainComposition;
using Velteto.Quantities;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Velteto.CmcSwift.Domain.TestSequence
{
    [DataContract]
    public class V3I3FaultSetting : V3FaultSetting, II3FaultSetting
    {

        [DataMember]
        private readonly AnalogValue<Units.MultiAmpere> iF;
        private readonly Quantity<Degree> diffPhase;

        /// <summary>
        /// Passes setOutputs false so the base builds no voltage tuple; this class's own Outputs
        /// supplies both.
        /// </summary>
        public V3I3FaultSetting(bool isDeserializing) : base(isDeserializing, false)
        {
            iF = NewContained(new AnalogValue<Units.MultiAmpere>(isDeserializing, Properties.Resources.IF, double.NaN, -80));
            // Changing DiffPhase moves IF's phase so the difference holds with VF fixed: VF at 30°
            // and DiffPhase at 75° give IF −45°.
            diffPhase = new Quantity<Units.Degree>((VF.Phase.Value - iF.Phase.Value), null, x =>
            {
                AnalogOutputChangedService?.RaiseChanged(this, Properties.Resources.ImpedanceAngleShort,
                    diffPhase);
                iF.Phase.Value = VF.Phase.Value - x;
            });

            Outputs = new IAnalogTuple[] {
                NewContained(new AnalogTuple<MultiVolt>(false, 3)),
                NewContained(new AnalogTuple<MultiAmpere>(false, 3))
            };
        }

        V3I3FaultSetting() : this(true) { }

        [Contained]
        public IAnalogValue IF => iF;

        public QuantityBase DiffPhase => diffPhase;
        public string DiffPhaseName => Properties.Resources.ImpedanceAngle;

        public override IReadOnlyList<IAnalogTuple> Outputs { get; }

        protected override void OnAttached()
        {
            base.OnAttached();
            // IF is bound to the current tuple's first amplitude and defaults to 2 × Factor2 when
            // not deserialized.
            FaultSetting.ApplyValue(IsDeserialized, iF.Amplitude, Outputs[1].Values[0].Amplitude, 2.0, 1.0);
            // Re-derived after the base has attached, once both phases hold their restored or
            // initial values.
            DiffPhase.Value = VF.Phase.Value - iF.Phase.Value;
            // Runs in addition to the base's VF.Phase handler: IF follows VF so that DiffPhase
            // stays constant.
            VF.Phase.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName != nameof(QuantityBase.Value))
                    return;
                iF.Phase.Value = VF.Phase.Value - DiffPhase.Value;
                UpdateFaultValues();
            };
            iF.Amplitude.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(QuantityBase.Value))
                    UpdateFaultValues();
            };
            iF.Phase.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName != nameof(QuantityBase.Value))
                    return;
                // The reverse coupling: an IF phase change carries VF along, so editing either
                // phase rotates both and keeps DiffPhase.
                VF.Phase.Value = iF.Phase.Value + DiffPhase.Value;
                UpdateFaultValues();
            };
            UpdateFaultValues();
        }

        public override void TryApplyValues(AnalogOutputSystemSetting setting)
        {
            base.TryApplyValues(setting);
            if (setting is not II3FaultSetting i3)
                return;
            IF.Amplitude.Value = i3.IF.Amplitude.Value;
            // The base has already copied VF, so setting DiffPhase this way makes its callback
            // place IF.Phase at the other setting's IF phase.
            DiffPhase.Value = VF.Phase.Value - i3.IF.Phase.Value;
        }

        public override void UpdateFaultValues(FaultType? previousFaultType = null)
        {
            if (previousFaultType is not null)
                IF.Phase.Value = I3FaultSetting.CalculateNewFaultAngle(IF.Phase.Value, previousFaultType.Value, FaultType);
            // Called without the previous type, so the base does not re-reference VF.Phase here.
            // When attached, the IF.Phase change above moves VF by the same shift through its
            // handler, which keeps DiffPhase.
            base.UpdateFaultValues();
            FaultSetting.UpdateCurrentValues(FaultType, Outputs[1].Values, IF);
        }
    }
}
