using System;

// ReSharper disable InconsistentNaming

namespace Velteto.TestSetControl.Core
{
    /// <summary>
    /// The values are implicit, 0..8 in order, so inserting a member shifts every later value.
    /// CTStatus subscribes to Sampled Values delta notifications.
    /// </summary>
    public enum NotificationType : int
    {
        /// <summary>
        /// Notification that inform the client application about the progress of operations like firmware update.
        /// </summary>
        Progress,
        /// <summary>
        /// The client subscribes for PTP sniffing notification.
        /// </summary>
        PtpSniffing,
        /// <summary>
        /// Edsi notifications inluding cable connection, PS status, heatsink temperature
        /// </summary>
        Edsi,
        /// <summary>
        /// The client subscribes for Sampled Values sniffing notification.
        /// </summary>
        SVSniffing,
        /// <summary>
        /// The client subscribes for GOOSE sniffing notification.
        /// </summary>
        GooseSniffing,
        /// <summary>
        /// GOOSE validation results notification.
        /// </summary>
        GooseStatus,
        /// <summary>
        /// The client subscribes for Sampled Values delta notification.
        /// </summary>
        CTStatus,
        /// <summary>
        /// Safety status notification
        /// </summary>
        Safety,
        /// <summary>
        /// PTP status notification, which NET1 boards do not send.
        /// </summary>
        PtpStatus
    }
}
