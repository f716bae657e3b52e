using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Goose simulation.
    /// </summary>
    public class GooseSimulation : GooseData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GooseSimulation"/> class.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <param name="dataSetItems">DataSet items.</param>
        /// <exception cref="ArgumentNullException">info</exception>
        public GooseSimulation(GooseInfo info, IEnumerable<OutputDataSetItem> dataSetItems) : base(info)
        {
            // Info hides the base property with the narrower GooseInfo type. The base constructor
            // has already rejected a null info, so both properties refer to the same object.
            DataSetItems = new ReadOnlyCollection<OutputDataSetItem>(dataSetItems?.ToArray() ?? Array.Empty<OutputDataSetItem>());
            Info = info;
        }

        /// <summary>
        /// Gets the data set items.
        /// </summary>
        public IReadOnlyList<OutputDataSetItem> DataSetItems { get; }

        /// <summary>
        /// Gets the information.
        /// </summary>
        public new GooseInfo Info { get; }

        /// <summary>
        /// Validates the GooseSimulation.
        /// </summary>
        internal override void Validate()
        {
            // The info is validated first, then each item, which validates its own children.
            base.Validate();
            foreach (var dataSetItem in DataSetItems)
            {
                dataSetItem.Validate();
            }
        }
    }
}
