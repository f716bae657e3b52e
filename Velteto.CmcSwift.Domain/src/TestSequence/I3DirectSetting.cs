/*
 * Three-channel current direct setting that adds a computed neutral current IN on top of
 * IDirectSetting.
 */
using System.Runtime.Serialization;
using Velteto.CmcSwift.Domain.Properties;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.CmcSwift.Domain.Units;
using Velteto.DomainComposition;

namespace Velteto.CmcSwift.Domain.TestSequence
{
    [DataContract]
    public class I3DirectSetting : IDirectSetting
    {
        public I3DirectSetting(bool isDeserializing) : base(isDeserializing, 3)
        {
        }

        private I3DirectSetting()
            : this(true)
        {
        }

        public IAnalogValue IN
        {
            get;
            private set;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // IN is created only on attach. It stays null when the first channel's signal has no
            // neutral nominal factor.
            IN = DirectSetting.InitNeutralValue(this, Outputs[0], NewContained<AnalogValue<MultiAmpere>>(new AnalogValue<MultiAmpere>(false, Resources.IN, 0, 0)));
        }
    }
}
