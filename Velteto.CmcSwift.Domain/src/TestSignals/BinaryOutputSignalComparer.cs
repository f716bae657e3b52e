using System.Collections.Generic;
using System.Reflection.Metadata;
using Velteto.CmcSwift.Domain.TestSetConfigs;

namespace Velteto.CmcSwift.Domain.TestSignals
{
    /// <summary>
    /// Provides equality comparison of binary output signals based only on their config.
    /// </summary>
    /// <seealso cref="IEqualityComparer{BinaryOutputConfig}" />
    public sealed class BinaryOutputSignalComparer : IEqualityComparer<BinaryOutputSignal>
    {
        public BinaryOutputSignalComparer() { }
        /// <summary>
        /// Gets the singleton instance.
        /// </summary>
        public static BinaryOutputSignalComparer Instance { get; } = new BinaryOutputSignalComparer();

        /// <inheritdoc />
        public bool Equals(BinaryOutputSignal? x, BinaryOutputSignal? y) => Equals(x?.Config, y?.Config);

        /// <inheritdoc />
        public int GetHashCode(BinaryOutputSignal obj) => obj.Config.GetHashCode();
    }
}
