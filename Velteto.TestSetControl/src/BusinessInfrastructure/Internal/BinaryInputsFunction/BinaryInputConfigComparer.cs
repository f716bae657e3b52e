using System;
using System.Collections.Generic;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.BinaryInputsFunction
{
    /// <summary>
    /// Implements a method that can be used to compare two <see cref="BinaryInputConfiguration"/>s
    /// for equality.
    /// </summary>
    /// <seealso cref="T:System.Collections.Generic.IEqualityComparer`1" />
    internal sealed class BinaryInputConfigComparer : IEqualityComparer<BinaryInputConfiguration>
    {
        /// <summary>
        /// Gets an instance of the configuration comparer that considers only <see cref="BinaryInputConfiguration.BinaryInput"/> indexes.
        /// </summary>
        /// <value>
        /// The configuration comparer that considers only indexes.
        /// </value>
        public static BinaryInputConfigComparer Indexes { get; } = new BinaryInputConfigComparer(true);

        /// <summary>
        /// Gets an instance of the configuration comparer that considers all configuration properties.
        /// </summary>
        /// <value>
        /// The full configurations comparer.
        /// </value>
        public static BinaryInputConfigComparer Full { get; } = new BinaryInputConfigComparer(false);

        /// <summary>
        /// True compares and hashes only the module, group and input indexes.
        /// </summary>
        private readonly bool indexesOnly;

        private BinaryInputConfigComparer(bool indexesOnly)
        {
            this.indexesOnly = indexesOnly;
        }

        /// <summary>
        /// Determines whether the specified objects are equal.
        /// </summary>
        /// <param name="x">The first object of type <see cref="BinaryInputConfiguration"/> to compare.</param>
        /// <param name="y">The second object of type <see cref="BinaryInputConfiguration"/> to compare.</param>
        /// <returns>
        /// <c>true</c> if the specified objects are equal; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(BinaryInputConfiguration x, BinaryInputConfiguration y)
        {
            // Two null configurations are unequal here, and a null BinaryInput on either side
            // throws.
            bool isEqual = x != null && y != null &&
                x.BinaryInput.ModuleIndex == y.BinaryInput.ModuleIndex &&
                x.BinaryInput.GroupIndex == y.BinaryInput.GroupIndex &&
                x.BinaryInput.InputIndex == y.BinaryInput.InputIndex;

            if (!indexesOnly)
            {
                // DebounceTime, DeglitchTime and VoltageThreshold use Equals, and InputLoad the
                // static Equals, so two null loads compare equal.
                isEqual = isEqual
                    && x.BinaryInput.IsVirtual == y.BinaryInput.IsVirtual
                    && x.BinaryContactType == y.BinaryContactType
                    && x.DebounceTime.Equals(y.DebounceTime)
                    && x.DeglitchTime.Equals(y.DeglitchTime)
                    && Equals(x.InputLoad, y.InputLoad)
                    && x.VoltageThreshold.Equals(y.VoltageThreshold)
                    && x.Name == y.Name;
            }

            return isEqual;
        }

        /// <summary>
        /// Returns a hash code for the specified <see cref="BinaryInputConfiguration" />.
        /// </summary>
        /// <param name="obj">The binary input configuration for which a hash code is to be returned.</param>
        /// <returns>A hash code for the specified <see cref="BinaryInputConfiguration" />.</returns>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="obj"/> is <see langword="null" />.</exception>
        public int GetHashCode(BinaryInputConfiguration obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }

            // Only the index fields are hashed first, so configurations that are equal in
            // indexes-only mode get the same hash; e.g. 1 ^ 2 ^ 3 gives 0.
            int hash = obj.BinaryInput.ModuleIndex.GetHashCode()
                       ^ obj.BinaryInput.GroupIndex.GetHashCode()
                       ^ obj.BinaryInput.InputIndex;

            if (!indexesOnly)
            {
                // Extra fields are mixed in only in full mode, matching what Equals compares; null
                // Name or InputLoad counts as 0.
                hash ^=
                    obj.BinaryInput.IsVirtual.GetHashCode()
                    ^ obj.BinaryContactType.GetHashCode()
                    ^ obj.DebounceTime.GetHashCode()
                    ^ obj.DeglitchTime.GetHashCode()
                    ^ (obj.InputLoad?.GetHashCode() ?? 0)
                    ^ obj.VoltageThreshold.GetHashCode()
                    ^ (obj.Name?.GetHashCode() ?? 0);
            }

            return hash;
        }
    }
}
