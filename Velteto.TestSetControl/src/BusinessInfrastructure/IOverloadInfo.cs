namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Provides the requirement for Overload.
    /// </summary>
    public interface IOverloadInfo
    {
        /// <summary>
        /// Gets the channel.
        /// </summary>
        IChannel Channel { get; }

        /// <summary>
        /// Indicates if the specified is active or not.
        /// </summary>
        bool IsActive { get; }
    }
}
