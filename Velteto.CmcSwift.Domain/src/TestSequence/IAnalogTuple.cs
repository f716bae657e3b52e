using System.Collections.Generic;

namespace Velteto.CmcSwift.Domain.TestSequence
{
    /// <summary>
    /// The values of all channels of one output signal.
    /// </summary>
    public interface IAnalogTuple
    {
        IReadOnlyList<IAnalogValue> Values { get; }
    }
}
