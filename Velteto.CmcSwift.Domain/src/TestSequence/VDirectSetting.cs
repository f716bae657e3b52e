/*
 * Abstract base for voltage direct settings with one tuple of independent voltage channels. The
 * subclass supplies the channel count, and setOutputs decides whether that tuple is published as
 * the outputs.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.CmcSwift.Domain.Units;
using Velteto.DomainComposition;

namespace Velteto.CmcSwift.Domain.TestSequence
{
    [DataContract]
    public abstract class VDirectSetting : AnalogOutputSystemSetting
    {
        [DataMember]
        private readonly AnalogTuple<MultiVolt> v;

        /// <summary>
        /// Stays the empty array when setOutputs is false.
        /// </summary>
        public override IReadOnlyList<IAnalogTuple> Outputs { get; } = Array.Empty<IAnalogTuple>();

        protected VDirectSetting(bool isDeserializing, bool setOutputs, int channelsCount) : base(isDeserializing)
        {
            v = NewContained<AnalogTuple<MultiVolt>>(new AnalogTuple<MultiVolt>(isDeserializing, channelsCount));
            if (setOutputs)
                Outputs = [v];
        }

        [Contained]
        public IAnalogTuple V => v;

        protected override bool CanLoadPreviousOutputs => true;

        public override void TryApplyValues(AnalogOutputSystemSetting setting)
        {
            if (!(setting is VDirectSetting src))
                return;

            // Channels are copied one by one only when both tuples have the same number of
            // channels; otherwise nothing changes.
            if (V.Values.Count != src.V.Values.Count)
                return;
            for (int i = 0; i < V.Values.Count; i++)
            {
                AnalogValue.Apply(V.Values[i], src.V.Values[i]);
            }
        }
    }
}
