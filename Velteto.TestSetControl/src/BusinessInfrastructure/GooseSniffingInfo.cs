/*
 * Wraps the list of GOOSE streams found by sniffing; the list reference is stored as passed, not
 * copied.
 */
using System.Collections.Generic;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public sealed class GooseSniffingInfo
    {
        public GooseSniffingInfo(IReadOnlyList<GooseItemSniffingInfo> gooses)
        {
            Gooses = gooses;
        }

        public IReadOnlyList<GooseItemSniffingInfo> Gooses { get; }
    }
}
