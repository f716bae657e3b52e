/*
 * Holds the 1-based index of one binary output, its only serialized field. Any index below 1
 * throws ArgumentOutOfRangeException.
 */
using System.Runtime.Serialization;
using Velteto.DomainComposition;

namespace Velteto.CmcSwift.Domain.TestSetConfigs
{
    [DataContract]
    public class BinaryOutputConfig : Composite
    {
        [DataMember]
        private readonly int index;

        public BinaryOutputConfig(bool isDeserializing, int index) : base(isDeserializing)
        {
            ArgumentOutOfRangeException.ThrowIfLessThan(index, 1);
            this.index = index;
        }

        private BinaryOutputConfig() : this(true, 1)
        { }

        public int Index => index;

        public override string ToString() => $"{nameof(BinaryOutputConfig)} BinOutIdx:{Index}";
    }
}
