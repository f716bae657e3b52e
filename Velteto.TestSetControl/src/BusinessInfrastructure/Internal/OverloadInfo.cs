/*
 * Immutable value, exposed through IOverloadInfo, pairing a channel with an active flag; both are
 * fixed at construction.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    internal class OverloadInfo : IOverloadInfo
    {
        public OverloadInfo(IChannel channel, bool isActive)
        {
            Channel = channel;
            IsActive = isActive;
        }

        public IChannel Channel { get; }

        public bool IsActive { get; }
    }
}
