using Velteto.TestSetControl.Foundation;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.BinaryOutputsFunction
{
    /// <summary>
    /// Represents a binary output.
    /// </summary>
    /// <seealso cref="BinaryIO"/>
    /// <seealso cref="IBinaryOutput"/>
    internal class BinaryOutput : BinaryIO, IBinaryOutput
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryOutput" /> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="moduleIndex">Index of the module.</param>
        /// <param name="groupIndex">Index of the group.</param>
        /// <param name="outputIndex">Index of the output.</param>
        /// <param name="bitmaskIndex">Index of the bitmask.</param>
        /// <param name="resource">The resource.</param>
        /// <param name="isVirtual">if set to <c>true</c> the instance is virtual.</param>
        /// <param name="firstVirtualModuleIndex">Index of the first virtual module.</param>
        public BinaryOutput(int id, int moduleIndex, int groupIndex, int outputIndex, int bitmaskIndex, Resource resource, bool isVirtual, int firstVirtualModuleIndex = -1)
            : base(id, moduleIndex, groupIndex, outputIndex, bitmaskIndex, resource, isVirtual)
        {
            // Stays -1 when no virtual module came before or at this output's module.
            FirstVirtualModuleIndex = firstVirtualModuleIndex;
        }

        /// <summary>
        /// Gets the output index.
        /// </summary>
        /// <value>
        /// The output index.
        /// </value>
        public int OutputIndex => IOIndex;

        /// <summary>
        /// Gets the index of the first virtual module.
        /// </summary>
        /// <value>
        /// The index of the first virtual module.
        /// </value>
        public int FirstVirtualModuleIndex { get; }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents the binary output.
        /// </summary>
        /// <returns>
        /// A string that represents the binary output.
        /// </returns>
        public override string ToString()
        {
            // Reads as module.group.output/bitmask, e.g. "BinaryOutput: 3 - 1.2.0/0 - resource".
            return SC.Format("BinaryOutput: {0} - {1}.{2}.{3}/{4} - {5}", Id, ModuleIndex, GroupIndex, OutputIndex, BitmaskIndex, Resource);
        }
    }
}
