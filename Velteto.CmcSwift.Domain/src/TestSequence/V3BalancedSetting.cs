/*
 * Three-phase balanced voltage setting where one phase-to-neutral value V drives three output
 * channels. A line-to-line quantity Vll is kept at V times the square root of three. Edits flow
 * both ways: setting Vll stores Vll/√3 into V's amplitude, and a changed V amplitude updates the
 * outputs and sets Vll. Subclasses can pass setOutputs false and supply their own outputs, but
 * OnAttached expects the voltage tuple at index 0.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Waf.Foundation;
using Velteto.CmcSwift.Domain.Properties;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.CmcSwift.Domain.Units;
using Velteto.DomainComposition;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.TestSequence
{
    [DataContract]
    public class V3BalancedSetting : AnalogOutputSystemSetting
    {
        [DataMember]
        private readonly AnalogValue<MultiVolt> v;
        /// <summary>
        /// Not a data member; OnAttached derives its value from V each time.
        /// </summary>
        private readonly Quantity<MultiVolt> vLL;

        public V3BalancedSetting(bool isDeserializing) : this(isDeserializing, true)
        {
        }

        public override IReadOnlyList<IAnalogTuple> Outputs { get; } = Array.Empty<IAnalogTuple>();

        protected V3BalancedSetting(bool isDeserializing, bool setOutputs) : base(isDeserializing)
        {
            v = NewContained<AnalogValue<MultiVolt>>(new AnalogValue<MultiVolt>(isDeserializing, Resources.VL1N, double.NaN, 0));
            // The delegate given here reports Vll edits to the output changed service, when one is
            // present, under the line-to-line name.
            this.vLL = new Quantity<MultiVolt>(double.NaN,
                                            null,
                                            x =>
                                                this.AnalogOutputChangedService?.RaiseChanged(this, VllName, this.vLL));
            this.vLL.PropertyChanged += (s, e) => {
                                        // NaN and unit-factor rescaling are skipped so that only
                                        // real value edits are converted. For example, a Vll of
                                        // 100 sets V's amplitude to about 57.74.
                                        if (e.PropertyName == nameof(QuantityBase.Value) &&
                                            !this.vLL.IsApplyingNewUnitFactor && !double.IsNaN(this.vLL.Value))
                                            v.Amplitude.Value = this.vLL.Value / Math.Sqrt(3);
                                    };
            // Starts with a zero unit factor. OnAttached and every nominal factor change call
            // UpdateVllUnitFactor with V's amplitude.
            this.vLL.UnitFactor = new UnitFactor2(0, 0);

            // With setOutputs false, Outputs stays the empty array here and the subclass supplies
            // the outputs through its own override.
            if (setOutputs)
                Outputs = new[] { NewContained<AnalogTuple<MultiVolt>>(new AnalogTuple<MultiVolt>(false, 3)) };
        }

        private V3BalancedSetting()
            : this(true)
        {
        }

        [Contained]
        public IAnalogValue V => v;

        public QuantityBase Vll => this.vLL;

        public string VllName => Resources.VLL;

        public string Vl1nName => Resources.VL1N;

        protected override void OnAttached()
        {
            base.OnAttached();
            // ApplyValue gets IsDeserialized for V but false for Vll, whose value is never stored.
            // All three calls run before any handler is attached.
            BalancedSetting.ApplyValue(this.IsDeserialized, v.Amplitude, Outputs[0].Values[0].Amplitude, 1);
            // Vll's unit factor is set before its value is derived from V with the factor √3.
            BalancedSetting.UpdateVllUnitFactor(this.vLL, v.Amplitude);
            BalancedSetting.ApplyValue(false, this.vLL, v.Amplitude, Math.Sqrt(3));

            // Other notifications are dropped. A value change updates the outputs and, unless it
            // comes from unit-factor rescaling, sets Vll to amplitude × √3. Vll's own handler then
            // writes Vll/√3 back into V's amplitude.
            v.Amplitude.PropertyChanged += (s, e) => {
                                           if (e.PropertyName != nameof(QuantityBase.Value))
                                               return;

                                           BalancedSetting.UpdateOutputValues(Outputs[0], v);
                                           if (!v.Amplitude.IsApplyingNewUnitFactor)
                                               this.vLL.Value = v.Amplitude.Value * Math.Sqrt(3);
                                           };
            v.Phase.PropertyChanged += (s, e) => {
                                       if (e.PropertyName == nameof(QuantityBase.Value))
                                           BalancedSetting.UpdateOutputValues(Outputs[0], v);
                                   };
            // A weak subscription, so a nominal factor change reruns UpdateVllUnitFactor.
            WeakEvent.PropertyChanged.Add(v.NominalFactor, VNominalFactorPropertyChanged);

            // A final sync so the outputs match V, since seeding above ran with no handlers
            // attached.
            BalancedSetting.UpdateOutputValues(Outputs[0], v);
        }

        public override void TryApplyValues(AnalogOutputSystemSetting setting)
        {
            // Accepts another V3BalancedSetting, V3I3BalancedSetting included. Vll then follows
            // through V's amplitude handler.
            if (!(setting is V3BalancedSetting src))
                return;

            AnalogValue.Apply(V, src.V);
        }

        private void VNominalFactorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            BalancedSetting.UpdateVllUnitFactor(this.vLL, v.Amplitude);
        }
    }
}
