/*
 * Single-channel current direct setting: all behavior comes from IDirectSetting, set up here with
 * one current channel.
 */
using System.Runtime.Serialization;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.CmcSwift.Domain.Units;

namespace Velteto.CmcSwift.Domain.TestSequence
{
    [DataContract]
    public class I1DirectSetting : IDirectSetting
    {
        public I1DirectSetting(bool isDeserializing) : base(isDeserializing, 1)
        {
        }

        private I1DirectSetting()
            : this(true)
        {
        }
    }
}
