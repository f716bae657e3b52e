using System.Collections.Generic;

namespace Velteto.CmcSwift.Domain.TestSignals
{
    /// <summary>
    /// Provides equality comparison of analog output signals based on config, channelIndex and whether to neutral point is used.
    /// </summary>
    /// <typeparam name="T">The type of <see cref="IAnalogOutputSignal"/></typeparam>
    /// <seealso cref="IEqualityComparer{T}"/>
    public sealed class AnalogOutputSignalComparer<T> : IEqualityComparer<T> where T : class, IAnalogOutputSignal
    {
        public AnalogOutputSignalComparer() { }
        /// <summary>
        /// Gets the singleton instance.
        /// </summary>
        public static AnalogOutputSignalComparer<T> Instance { get; } = new AnalogOutputSignalComparer<T>();
        /// <inheritdoc />
        public bool Equals(T? x, T? y) =>
            (x?.Config, x?.ConfigChannelIndex, x?.NRatio == null) == (y?.Config, y?.ConfigChannelIndex, y?.NRatio == null);
        /// <inheritdoc />
        public int GetHashCode(T obj) => (obj.Config, obj.ConfigChannelIndex, obj.NRatio == null).GetHashCode();
    }
}
