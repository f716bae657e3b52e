/*
 * Event data for an overload status change, holding two IOverloadInfo lists: the overall state and
 * the changed entries. Both are stored by reference, not copied.
 */
using System;
using System.Collections.Generic;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public class OverloadStatusChangedEventArgs : EventArgs
    {
        public OverloadStatusChangedEventArgs(IReadOnlyList<IOverloadInfo> overloadsState, IReadOnlyList<IOverloadInfo> changedOverloads)
        {
            OverloadsState = overloadsState;
            ChangedOverloads = changedOverloads;
        }

        public IReadOnlyList<IOverloadInfo> OverloadsState { get; }
        public IReadOnlyList<IOverloadInfo> ChangedOverloads { get; }
    }
}
