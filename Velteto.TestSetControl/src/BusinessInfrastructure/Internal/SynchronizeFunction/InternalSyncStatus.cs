namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.SynchronizeFunction
{
    /// <summary>
    /// The values run from 0 to 8 in progress order, but the public SynchronizationStatus uses
    /// different numbers (Synchronized is 3), so a status has to be mapped rather than cast.
    /// </summary>
    internal enum InternalSyncStatus : int
    {
        /// <summary>
        /// Synchronization was switched off on purpose.
        /// </summary>
        Disabled = 0,

        /// <summary>
        /// Server ready to accept sync type and profile and start service.
        /// </summary>
        ReadyToConfigure = 1,

        /// <summary>
        /// Server currently configuring the target system.
        /// </summary>
        Configuring = 2,

        /// <summary>
        /// Server not connected to the time source.
        /// </summary>
        NotConnected = 3,

        /// <summary>
        /// Server ready but not initialized (no subscribed time source).
        /// </summary>
        Listening = 4,

        /// <summary>
        /// Server ready and initialized can provide timestamps and time management.
        /// </summary>
        Uncalibrated = 5,

        /// <summary>
        /// Server waiting to receive enough time source samples.
        /// </summary>
        ReadyToInitialize = 6,

        /// <summary>
        /// Server currently moving to calibrated state.
        /// </summary>
        Initializing = 7,

        /// <summary>
        /// Time source is considered accurate.
        /// </summary>
        Synchronized = 8
    }
}
