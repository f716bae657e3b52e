namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Mode and status of synchronization, shared by the read-only and the full interface.
    /// </summary>
    public interface ISynchronizeStatus
    {
        /// <summary>
        /// Identifies the synchronization mode this instance is currently configured for.
        /// </summary>
        SynchronizationMode SynchronizationMode { get; }

        /// <summary>
        /// Identifies the actual synchronization status.
        /// </summary>
        SynchronizationStatus SynchronizationStatus { get; }
    }
}
