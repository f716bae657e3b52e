using System.Collections.Generic;

namespace Velteto.CmcSwift.Domain.Core
{
    /// <summary>
    /// Type and options of a test set, enough to pick its capability.
    /// </summary>
    public interface ITestSetTypeInfo
    {
        TestSetType TestSetType { get; }

        /// <summary>
        /// Null for test sets before the CMC 500; otherwise one option per output block.
        /// </summary>
        IReadOnlyList<AnalogOutputOption> AnalogOutputsOption { get; }

        AnalogInputsOption AnalogInputsOption { get; }
    }
}
