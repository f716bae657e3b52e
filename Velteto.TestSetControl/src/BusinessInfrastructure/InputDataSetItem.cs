using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Dataset item used for subscription.
    /// </summary>
    /// <seealso cref="Velteto.TestSetControl.BusinessInfrastructure.DataSetItem" />
    public class InputDataSetItem : DataSetItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InputDataSetItem"/> class.
        /// </summary>
        /// <param name="cmcMappings">The CMC mappings.</param>
        /// <param name="children">The children.</param>
        public InputDataSetItem(IEnumerable<InputCmcMapping>? cmcMappings = null, IEnumerable<InputDataSetItem>? children = null)
        {
            // Both lists are copied, and a null input becomes an empty list.
            CmcMappings = new ReadOnlyCollection<InputCmcMapping>(cmcMappings?.ToArray() ?? System.Array.Empty<InputCmcMapping>());
            Children = new ReadOnlyCollection<InputDataSetItem>(children?.ToArray() ?? System.Array.Empty<InputDataSetItem>());
        }

        /// <summary>
        /// Gets the CMC mappings.
        /// </summary>
        /// <value>
        /// The CMC mappings.
        /// </value>
        public IReadOnlyList<InputCmcMapping> CmcMappings { get; }

        /// <summary>
        /// Gets the children.
        /// </summary>
        /// <value>
        /// The children.
        /// </value>
        public IEnumerable<InputDataSetItem> Children { get; }

        /// <summary>
        /// Validates the InputDataSetItem.
        /// </summary>
        internal override void Validate()
        {
            // A subscription item may not carry a default value. This check runs before the base
            // checks, so its message takes precedence.
            if (DefaultValue is not null)
            {
                throw new TestSetException("Default value is not supported for subscription.", null, Core.EngineErrorCode.GooseConfigError);
            }
            // The base checks run only on items that have no default value.
            base.Validate();

            // Children are validated recursively, depth first.
            foreach (var ids in Children)
            {
                ids.Validate();
            }
        }
    }
}
