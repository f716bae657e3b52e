/*
 * Implements IResourceIdentifier by delegation. CalculateResourceAsync passes the variant to
 * LockResourceIdentifierAsync and returns that task unchanged, so its bool result and any failure
 * come from ResourceEngineCommands.
 */
using System.Threading.Tasks;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.EngineCommands;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    internal class ResourceIdentifier : IResourceIdentifier
    {
        private readonly ResourceEngineCommands resourceEngineCommands;

        public ResourceIdentifier(ResourceEngineCommands resourceEngineCommands)
        {
            this.resourceEngineCommands = resourceEngineCommands;
        }

        public Task<bool> CalculateResourceAsync(int variant)
        {
            return resourceEngineCommands.LockResourceIdentifierAsync(variant);
        }
    }
}
