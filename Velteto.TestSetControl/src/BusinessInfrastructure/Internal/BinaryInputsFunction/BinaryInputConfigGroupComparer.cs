/*
 * Treats two binary input configurations as equal when their inputs share module and group index,
 * ignoring input index, so a sequence can be reduced to one configuration per input group.
 */
using System;
using System.Collections.Generic;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.BinaryInputsFunction
{
    internal sealed class BinaryInputConfigGroupComparer : IEqualityComparer<BinaryInputConfiguration>
    {
        public static readonly BinaryInputConfigGroupComparer Instance = new BinaryInputConfigGroupComparer();

        public bool Equals(BinaryInputConfiguration x, BinaryInputConfiguration y)
        {
            // Returns false if either side is null, including when both are null.
            return x != null && y != null && x.BinaryInput.ModuleIndex == y.BinaryInput.ModuleIndex && x.BinaryInput.GroupIndex == y.BinaryInput.GroupIndex;
        }

        public int GetHashCode(BinaryInputConfiguration obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }

            return obj.BinaryInput.ModuleIndex.GetHashCode() ^ obj.BinaryInput.GroupIndex.GetHashCode();
        }
    }
}
