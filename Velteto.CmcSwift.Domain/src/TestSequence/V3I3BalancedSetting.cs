using System.Collections.Generic;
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
    public class V3I3BalancedSetting : V3BalancedSetting, II3BalancedSetting
    {
        [DataMember]
        private readonly AnalogValue<MultiAmpere> i;
        /// <summary>
        /// Not a data member; OnAttached recomputes it from the two phases.
        /// </summary>
        private readonly Quantity<Degree> diffPhase;

        public V3I3BalancedSetting(bool isDeserializing) : base(isDeserializing, false)
        {
            i = NewContained<AnalogValue<MultiAmpere>>(new AnalogValue<MultiAmpere>(isDeserializing, Resources.IL1, double.NaN, 0));
            this.diffPhase = new Quantity<Degree>(V.Phase.Value - i.Phase.Value,
                                                  null,
                                                  x =>
                                                      {
                                                          this.AnalogOutputChangedService?.RaiseChanged(this,
                                                                                                        Resources.ImpedanceAngleShort,
                                                                                                        this.diffPhase);
                                                          i.Phase.Value = V.Phase.Value - x;
                                                      });

            // The base was told not to set its outputs, yet its OnAttached reads Outputs[0] from
            // this override. The voltage tuple must therefore stay at index 0 and the current
            // tuple at index 1.
            Outputs = new IAnalogTuple[] { NewContained<AnalogTuple<MultiVolt>>(new AnalogTuple<MultiVolt>(false, 3)),
                                           NewContained<AnalogTuple<MultiAmpere>>(new AnalogTuple<MultiAmpere>(false, 3)) };
        }

        private V3I3BalancedSetting()
            : this(true)
        {
        }

        [Contained]
        public IAnalogValue I => i;

        public QuantityBase DiffPhase => this.diffPhase;

        public string DiffPhaseName => Resources.ImpedanceAngle;

        public override IReadOnlyList<IAnalogTuple> Outputs { get; }

        protected override void OnAttached()
        {
            base.OnAttached();
            BalancedSetting.ApplyValue(this.IsDeserialized, i.Amplitude, Outputs[1].Values[0].Amplitude, 1);
            DiffPhase.Value = V.Phase.Value - i.Phase.Value;

            // The base's handlers already update the voltage outputs. This one only shifts I's
            // phase so that DiffPhase stays fixed.
            V.Phase.PropertyChanged += (s, e) => {
                                           if (e.PropertyName == nameof(QuantityBase.Value))
                                               i.Phase.Value = V.Phase.Value - this.diffPhase.Value;
                                       };
            i.Amplitude.PropertyChanged += (s, e) => {
                                               if (e.PropertyName == nameof(QuantityBase.Value))
                                                   BalancedSetting.UpdateOutputValues(Outputs[1], i);
                                           };
            i.Phase.PropertyChanged += (s, e) => {
                                           if (e.PropertyName != nameof(QuantityBase.Value))
                                               return;

                                           V.Phase.Value = i.Phase.Value + this.diffPhase.Value;
                                           BalancedSetting.UpdateOutputValues(Outputs[1], i);
                                       };
            BalancedSetting.UpdateOutputValues(Outputs[1], i);
        }

        public override void TryApplyValues(AnalogOutputSystemSetting setting)
        {
            // The base copies V when the source is a V3BalancedSetting.
            base.TryApplyValues(setting);
            if (setting is II3BalancedSetting balancedSetting)
            {
                I.Amplitude.Value = balancedSetting.I.Amplitude.Value;
                DiffPhase.Value = V.Phase.Value - balancedSetting.I.Phase.Value;
            }
        }
    }
}
