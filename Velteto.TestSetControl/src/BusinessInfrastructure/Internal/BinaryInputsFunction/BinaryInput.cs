using Velteto.TestSetControl.Foundation;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.BinaryInputsFunction
{
    /// <summary>
    /// Represents a binary input.
    /// </summary>
    /// <seealso cref="BinaryIO"/>
    /// <seealso cref="IBinaryInput"/>
    internal class BinaryInput : BinaryIO, IBinaryInput
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryInput" /> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="moduleIndex">Index of the module.</param>
        /// <param name="groupIndex">Index of the group.</param>
        /// <param name="inputIndex">Index of the input.</param>
        /// <param name="bitmaskIndex">Index of the bitmask.</param>
        /// <param name="resource">The resource.</param>
        /// <param name="isVirtual">if set to <c>true</c> the instance is virtual.</param>
        public BinaryInput(int id, int moduleIndex, int groupIndex, int inputIndex, int bitmaskIndex, Resource resource, bool isVirtual)
            : base(id, moduleIndex, groupIndex, inputIndex, bitmaskIndex, resource, isVirtual)
        {
        }

        /// <summary>
        /// Gets the input index.
        /// </summary>
        /// <value>
        /// The input index.
        /// </value>
        public int InputIndex => IOIndex;

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents the binary input.
        /// </summary>
        /// <returns>
        /// A string that represents the binary input.
        /// </returns>
        public override string ToString()
        {
            // Same module.group.input/bitmask layout as BinaryOutput, prefixed "BinaryInput".
            return SC.Format("BinaryInput: {0} - {1}.{2}.{3}/{4} - {5}", Id, ModuleIndex, GroupIndex, InputIndex, BitmaskIndex, Resource);
        }
    }
}
