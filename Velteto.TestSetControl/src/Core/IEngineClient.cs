/*
 * Synchronous client for one test set connection. It connects, executes single or batched text
 * commands, manages notification subscriptions, and moves data blocks keyed by DataType.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Velteto.TestSetControl.Core
{
    public interface IEngineClient : IDisposable
    {
        void Connect(bool isTestSetLoggingEnabled, bool isMobileConnection, CancellationToken cancellationToken);

        string Exec(string command, int? timeout = default(int?));

        string[] Exec(IReadOnlyList<string> commands, int? timeout = null);

        void Subscribe(NotificationType notificationType);

        void Unsubscribe(NotificationType notificationType);

        /// <summary>
        /// Upload and Download use the same DataType key, for example PtpConfiguration.
        /// </summary>
        void Upload(DataType dataType, byte[] data);

        byte[] Download(DataType dataType);
    }
}
