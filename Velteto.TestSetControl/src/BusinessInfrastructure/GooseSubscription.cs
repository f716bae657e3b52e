using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Goose subscription.
    /// </summary>
    public class GooseSubscription : GooseData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GooseSubscription"/> class.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <param name="dataSetItems">DataSet items.</param>
        /// <exception cref="ArgumentNullException">info</exception>
        public GooseSubscription(BasicGooseInfo info, IEnumerable<InputDataSetItem> dataSetItems) : base(info)
        {
            // The data set items are copied into an array, and a null input becomes an empty list.
            DataSetItems = new ReadOnlyCollection<InputDataSetItem>(dataSetItems?.ToArray() ?? Array.Empty<InputDataSetItem>());
        }

        /// <summary>
        /// Gets the data set items.
        /// </summary>
        public IReadOnlyList<InputDataSetItem> DataSetItems { get; }

        /// <summary>
        /// Validates the GooseSubscription.
        /// </summary>
        internal override void Validate()
        {
            // The info is validated before the items.
            base.Validate();
            foreach (var dataSetItem in DataSetItems)
            {
                dataSetItem.Validate();
            }
        }
    }
}
