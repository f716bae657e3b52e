using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Dataset item used for simulations.
    /// </summary>
    /// <seealso cref="Velteto.TestSetControl.BusinessInfrastructure.DataSetItem" />
    public class OutputDataSetItem : DataSetItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OutputDataSetItem"/> class.
        /// </summary>
        /// <param name="cmcMappings">The CMC mappings.</param>
        /// <param name="children">The children.</param>
        public OutputDataSetItem(IEnumerable<OutputCmcMapping>? cmcMappings = null, IEnumerable<OutputDataSetItem>? children = null)
        {
            // Both lists are copied, and a null input becomes an empty list.
            CmcMappings = new ReadOnlyCollection<OutputCmcMapping>(cmcMappings?.ToArray() ?? System.Array.Empty<OutputCmcMapping>());
            Children = new ReadOnlyCollection<OutputDataSetItem>(children?.ToArray() ?? System.Array.Empty<OutputDataSetItem>());
        }

        /// <summary>
        /// Gets the CMC mappings.
        /// </summary>
        /// <value>
        /// The CMC mappings.
        /// </value>
        public IReadOnlyList<OutputCmcMapping> CmcMappings { get; }

        /// <summary>
        /// Gets the children.
        /// </summary>
        /// <value>
        /// The children.
        /// </value>
        public IEnumerable<OutputDataSetItem> Children { get; }

        /// <summary>
        /// Validates the OutputDataSetItem.
        /// </summary>
        internal override void Validate()
        {
            // Each item is checked against the base rules, then its children are checked
            // recursively.
            base.Validate();

            foreach (var child in Children)
            {
                child.Validate();
            }
        }
    }
}
