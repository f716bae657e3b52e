/*
 * Tracks a client's open and connected state with atomic flags, so racing close and dispose calls
 * act only once. A derived client calls NotifyConnectStarted and then NotifyConnectFinished. Close
 * then runs OnClosing, and it raises the closed callback only if the connection had finished.
 */
using System;
using System.Threading;

namespace Velteto.NTsil.Cmep
{
    public abstract class ClientBase : IDisposable
    {
        private readonly Action<Exception> closed;

        private int isOpen;
        private int isDisposed;

        protected ClientBase(Action<Exception> closed) => this.closed = closed;

        public bool IsConnected { get; private set; }

        public void Close() => Close(null);

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        protected void Close(Exception exception)
        {
            // Resetting isOpen lets one caller through. A close before any connect start, or a
            // repeated close, does nothing.
            if (Interlocked.Exchange(ref isOpen, 0) != 0)
            {
                var connected = IsConnected;
                IsConnected = false;

                OnClosing(exception);

                // A close during connecting still runs OnClosing but skips the callback.
                if (connected)
                    closed?.Invoke(exception);
            }
        }

        protected void Dispose(bool disposing)
        {
            // Only the first Dispose runs OnDispose. A finalizer path (disposing false) skips
            // Close.
            if (Interlocked.CompareExchange(ref isDisposed, 1, 0) == 0)
            {
                OnDispose(disposing);
                if (disposing)
                    Close(null);
            }
        }

        protected virtual void OnDispose(bool disposing)
        {
        }

        private protected abstract void OnClosing(Exception exception);

        private protected void NotifyConnectStarted() => Interlocked.Exchange(ref isOpen, 1);
        private protected void NotifyConnectFinished()
        {
            IsConnected = true;
            // A close that ran while connecting has already reset isOpen; stay disconnected then.
            if (Interlocked.CompareExchange(ref isOpen, 1, 1) == 0)
                IsConnected = false;
        }
    }
}
