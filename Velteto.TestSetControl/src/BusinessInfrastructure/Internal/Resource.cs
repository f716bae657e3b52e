/*
 * Immutable pairing of a resource group and an index, where the index defaults to 1; ToString
 * writes group and index joined by a slash after "Resource: ".
 */
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    internal class Resource
    {
        public Resource(ResourceGroup resourceGroup, int resourceIndex = 1)
        {
            ResourceGroup = resourceGroup;
            ResourceIndex = resourceIndex;
        }

        public ResourceGroup ResourceGroup { get; }

        public int ResourceIndex { get; }

        public override string ToString()
        {
            return SC.Format("Resource: {0}/{1}", ResourceGroup, ResourceIndex);
        }
    }
}
