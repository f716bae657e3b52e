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
    public class I3BalancedSetting : AnalogOutputSystemSetting, II3BalancedSetting
    {
        [DataMember]
        private readonly AnalogValue<MultiAmpere> i;

        public I3BalancedSetting(bool isDeserializing) : base(isDeserializing)
        {
            // The amplitude starts as NaN until a value is applied on attach.
            i = NewContained<AnalogValue<MultiAmpere>>(new AnalogValue<MultiAmpere>(isDeserializing, Resources.IL1, double.NaN, 0));
            Outputs = new[] { NewContained<AnalogTuple<MultiAmpere>>(new AnalogTuple<MultiAmpere>(false, 3)) };
        }

        private I3BalancedSetting()
            : this(true)
        {
        }

        [Contained]
        public IAnalogValue I => i;

        public override IReadOnlyList<IAnalogTuple> Outputs { get; }

        protected override void OnAttached()
        {
            base.OnAttached();
            BalancedSetting.ApplyValue(this.IsDeserialized, i.Amplitude, Outputs[0].Values[0].Amplitude, 1);
            i.Amplitude.PropertyChanged += (s, e) => {
                                               if (e.PropertyName == nameof(QuantityBase.Value))
                                                   BalancedSetting.UpdateOutputValues(Outputs[0], i);
                                           };
            i.Phase.PropertyChanged += (s, e) => {
                                           if (e.PropertyName == nameof(QuantityBase.Value))
                                               BalancedSetting.UpdateOutputValues(Outputs[0], i);
                                   };
            BalancedSetting.UpdateOutputValues(Outputs[0], i);
        }

        public override void TryApplyValues(AnalogOutputSystemSetting setting)
        {
            // Settings of any other kind are ignored, leaving the current values unchanged.
            if (!(setting is II3BalancedSetting src))
                return;

            AnalogValue.Apply(I, src.I);
        }
    }
}
