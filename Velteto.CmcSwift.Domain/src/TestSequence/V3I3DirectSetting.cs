using System.Collections.Generic;
using System.Runtime.Serialization;
using Velteto.CmcSwift.Domain.Properties;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.CmcSwift.Domain.Units;
using Velteto.DomainComposition;

namespace Velteto.CmcSwift.Domain.TestSequence
{
    [DataContract]
    public class V3I3DirectSetting : V3DirectSetting, IIDirectSetting
    {
        [DataMember]
        private readonly AnalogTuple<MultiAmpere> i;

        public V3I3DirectSetting(bool isDeserializing) : base(isDeserializing)
        {
            i = NewContained<AnalogTuple<MultiAmpere>>(new AnalogTuple<MultiAmpere>(isDeserializing, 3));
            // The order matters, because the base's VN computation reads Outputs[0] and IN reads
            // Outputs[1].
            Outputs = [V, i];
        }

        private V3I3DirectSetting()
            : this(true)
        {
        }

        [Contained]
        public IAnalogTuple I => i;

        public IAnalogValue IN
        {
            get;
            private set;
        }

        public override IReadOnlyList<IAnalogTuple> Outputs { get; }

        protected override bool CanLoadPreviousOutputs => true;

        protected override void OnAttached()
        {
            base.OnAttached();
            // Runs after the base has set VN. IN stays null when the first current channel's
            // signal has no neutral nominal factor.
            IN = DirectSetting.InitNeutralValue(this, Outputs[1], NewContained<AnalogValue<MultiAmpere>>(new AnalogValue<MultiAmpere>(false, Resources.IN, 0, 0)));
        }

        public override void TryApplyValues(AnalogOutputSystemSetting setting)
        {
            // Voltages are copied by the base when the source is a VDirectSetting, and currents
            // below when it is an IIDirectSetting with the same channel count. A source that is
            // only one of these supplies just that part.
            base.TryApplyValues(setting);
            if (!(setting is IIDirectSetting balSetting))
                return;

            if (I.Values.Count != balSetting.I.Values.Count)
                return;
            for (int i = 0; i < I.Values.Count; i++)
            {
                AnalogValue.Apply(I.Values[i], balSetting.I.Values[i]);
            }
        }
    }
}
