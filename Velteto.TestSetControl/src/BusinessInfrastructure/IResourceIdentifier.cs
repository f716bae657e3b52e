using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Checks the resources a product variant needs, with the result reported as a bool.
    /// </summary>
    public interface IResourceIdentifier
    {
        /// <summary>
        /// Calculates the resources required for the given variant of this product.
        /// </summary>
        Task<bool> CalculateResourceAsync(int variant);
    }
}
