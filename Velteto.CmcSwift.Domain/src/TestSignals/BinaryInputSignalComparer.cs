using System.Collections.Generic;
using System.Reflection.Metadata;
using Velteto.CmcSwift.Domain.TestSetConfigs;

namespace Velteto.CmcSwift.Domain.TestSignals
{
    /// <summary>
    /// Provides equality comparison of binary input signals based only on their config.
    /// </summary>
    /// <seealso cref="IEqualityComparer{BinaryInputConfig}" />
    public sealed class BinaryInputSignalComparer : IEqualityComparer<BinaryInputSignal>
    {
        public BinaryInputSignalComparer() { }
        /// <summary>
        /// Gets the singleton instance.
        /// </summary>
        public static BinaryInputSignalComparer Instance { get; } = new BinaryInputSignalComparer();

        /// <inheritdoc />
        public bool Equals(BinaryInputSignal? x, BinaryInputSignal? y) => Equals(x?.Config, y?.Config);

        /// <inheritdoc />
        public int GetHashCode(BinaryInputSignal obj) => obj.Config.GetHashCode();
    }
}
