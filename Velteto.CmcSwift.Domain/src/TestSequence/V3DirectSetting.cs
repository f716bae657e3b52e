/*
 * Three-channel voltage direct setting that adds a computed neutral voltage VN on top of
 * VDirectSetting. The protected constructor lets a subclass decide whether the voltage tuple is
 * published as the outputs.
 */
using System.Runtime.Serialization;
using Velteto.CmcSwift.Domain.Properties;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.CmcSwift.Domain.Units;
using Velteto.DomainComposition;

namespace Velteto.CmcSwift.Domain.TestSequence
{
    [DataContract]
    public class V3DirectSetting : VDirectSetting
    {
        public V3DirectSetting(bool isDeserializing) : this(isDeserializing, true)
        {
        }

        protected V3DirectSetting(bool isDeserializing, bool setOutputs) : base(isDeserializing, setOutputs, 3)
        {
        }

        private V3DirectSetting()
            : this(true)
        {
        }

        public IAnalogValue VN
        {
            get;
            private set;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // VN is built from Outputs[0], so a subclass must keep the voltage tuple at index 0.
            // VN stays null when the first channel's signal has no neutral nominal factor.
            VN = DirectSetting.InitNeutralValue(this, Outputs[0], NewContained<AnalogValue<MultiVolt>>(new AnalogValue<MultiVolt>(false, Resources.VN, 0, 0)));
        }
    }
}
