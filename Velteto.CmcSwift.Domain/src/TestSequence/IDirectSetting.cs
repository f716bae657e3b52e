using System.Collections.Generic;
using System.Runtime.Serialization;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.CmcSwift.Domain.Units;
using Velteto.DomainComposition;

namespace Velteto.CmcSwift.Domain.TestSequence
{
    [DataContract]
    public abstract class IDirectSetting : AnalogOutputSystemSetting, IIDirectSetting
    {
        [DataMember]
        private readonly AnalogTuple<MultiAmpere> i;

        protected IDirectSetting(bool isDeserializing, int channelsCount) : base(isDeserializing)
        {
            i = NewContained<AnalogTuple<MultiAmpere>>(new AnalogTuple<MultiAmpere>(isDeserializing, channelsCount));
            Outputs = [i];
        }

        [Contained]
        public IAnalogTuple I => i;

        public override IReadOnlyList<IAnalogTuple> Outputs { get; }

        protected override bool CanLoadPreviousOutputs => true;

        public override void TryApplyValues(AnalogOutputSystemSetting setting)
        {
            if (!(setting is IIDirectSetting balancedSetting))
                return;

            // Values are copied only when both settings have the same channel count. For example,
            // a one-channel source applied to a three-channel target copies nothing.
            if (I.Values.Count != balancedSetting.I.Values.Count)
                return;
            for (int i = 0; i < I.Values.Count; i++)
            {
                AnalogValue.Apply(I.Values[i], balancedSetting.I.Values[i]);
            }
        }
    }
}
