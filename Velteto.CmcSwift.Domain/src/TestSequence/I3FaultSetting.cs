/*
 * Current-only fault setting: a single fault current IF is expanded into one three-phase current
 * output. When attached, it ties IF's amplitude to the first output's value, range and unit. It
 * then subscribes to IF's amplitude and phase so any value change rewrites the outputs, and
 * computes them once. CalculateNewFaultAngle is shared with the combined voltage and current
 * setting.
 */
using Velteto.CmcSwift.Domain.Units;
using Velteto.DomainComposition;
using Velteto.Quantities;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Velteto.CmcSwift.Domain.TestSequence
{
    [DataContract]
    public class I3FaultSetting : FaultSettingCore, II3FaultSetting
    {

        /// <summary>
        /// Multiplied by the output amplitude's Factor2 and used only when the setting was not
        /// deserialized.
        /// </summary>
        internal const double defaultValueIF = 2;

        [DataMember]
        private readonly AnalogValue<Units.MultiAmpere> iF;

        public I3FaultSetting(bool isDeserializing) : base(isDeserializing)
        {
            iF = NewContained(new AnalogValue<Units.MultiAmpere>(isDeserializing, Properties.Resources.IF, double.NaN, 0));
            Outputs = new IAnalogTuple[] { NewContained(new AnalogTuple<MultiAmpere>(false, 3)) };
        }

        I3FaultSetting() : this(true) { }

        [Contained]
        public IAnalogValue IF => iF;

        public override IReadOnlyList<IAnalogTuple> Outputs { get; }

        protected override void OnAttached()
        {
            base.OnAttached();
            // After deserialization IF keeps its stored value and pushes it into the output.
            // Otherwise IF starts at 2 × Factor2, with a range of 0 to the output's maximum.
            FaultSetting.ApplyValue(IsDeserialized, iF.Amplitude, Outputs[0].Values[0].Amplitude, defaultValueIF, 1);
            IF.Amplitude.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(QuantityBase.Value))
                    UpdateFaultValues();
            };
            IF.Phase.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(QuantityBase.Value))
                    UpdateFaultValues();
            };
            UpdateFaultValues();
        }

        public override void TryApplyValues(AnalogOutputSystemSetting setting)
        {
            base.TryApplyValues(setting);
            if (setting is not II3FaultSetting i3)
                return;
            // The combined voltage/current setting also implements this interface, so IF can be
            // copied from either kind.
            AnalogValue.Apply(IF, i3.IF);
        }

        /// <summary>
        /// On a fault type change, IF's phase is re-referenced first. That assignment can also fire
        /// the Phase handler from OnAttached, so the outputs may be rebuilt there as well as by the
        /// explicit call below.
        /// </summary>
        public override void UpdateFaultValues(FaultType? previousFaultType = null)
        {
            if (previousFaultType is not null)
                IF.Phase.Value = CalculateNewFaultAngle(IF.Phase.Value, previousFaultType.Value, FaultType);
            FaultSetting.UpdateCurrentValues(FaultType, Outputs[0].Values, IF);
        }

        /// <summary>
        /// Keeps the phase at the same offset from the fault type's reference: 10° under L1N (shift
        /// 0) becomes −110° under L2N (shift −120).
        /// </summary>
        public static double CalculateNewFaultAngle(double previousIFPhase, FaultType previousFaultType, FaultType newFaultType)
        {
            var oldPhaseShift = FaultSetting.DefaultPhaseShift(previousFaultType);
            var newPhaseShift = FaultSetting.DefaultPhaseShift(newFaultType);
            return previousIFPhase - oldPhaseShift + newPhaseShift;
        }
    }
}
