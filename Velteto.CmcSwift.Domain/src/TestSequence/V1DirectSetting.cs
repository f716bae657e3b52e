/*
 * Single-channel voltage direct setting: VDirectSetting with one voltage channel, published as the
 * setting's output.
 */
using System.Runtime.Serialization;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.CmcSwift.Domain.Units;

namespace Velteto.CmcSwift.Domain.TestSequence
{
    [DataContract]
    public class V1DirectSetting : VDirectSetting
    {
        public V1DirectSetting(bool isDeserializing) : base(isDeserializing, true, 1)
        {
        }

        private V1DirectSetting()
            : this(true)
        {
        }
    }
}
