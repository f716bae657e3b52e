/*
 * Pairs a binary output signal with a closed or open state, whose changes go through the composite
 * base's SetProperty. A comparer is supplied that treats two values as equal when they refer to
 * the same signal, whatever their state.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.DomainComposition;

namespace Velteto.CmcSwift.Domain.TestSequence
{
    [DataContract]
    public class BinaryOutputValue : Composite
    {
        [DataMember]
        private readonly BinaryOutputSignal signal;
        [DataMember]
        private bool isClosed;

        public BinaryOutputValue(bool isDeserializing, BinaryOutputSignal signal)
            : base(isDeserializing)
        {
            this.signal = signal;
        }

        private BinaryOutputValue()
            : this(true, null)
        {
        }

        public BinaryOutputSignal Signal => this.signal;

        public bool IsClosed
        {
            get => this.isClosed;
            // Goes through the base's SetProperty rather than assigning the field, so listeners on
            // the composite can see the change.
            set => SetProperty(ref this.isClosed, value);
        }
    }

    public sealed class BinaryOutputValueComparer : IEqualityComparer<BinaryOutputValue>
    {
        public static BinaryOutputValueComparer Instance { get; } = new BinaryOutputValueComparer();

        /// <summary>
        /// IsClosed is ignored, so a closed and an open value for the same signal match. Two nulls
        /// also match, since both signals come out null.
        /// </summary>
        public bool Equals(BinaryOutputValue x, BinaryOutputValue y)
        {
            return Equals(x?.Signal, y?.Signal);
        }

        public int GetHashCode(BinaryOutputValue obj)
        {
            // Hashes only the signal, to stay consistent with Equals.
            return obj.Signal.GetHashCode();
        }
    }
}
