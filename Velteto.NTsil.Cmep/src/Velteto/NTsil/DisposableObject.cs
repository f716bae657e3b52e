using System;
using System.Threading;

namespace Velteto.NTsil
{
    internal abstract class DisposableObject : IDisposable
    {
        /// <summary>
        /// Read and written through Interlocked; nonzero means OnDispose has already been invoked.
        /// </summary>
        private volatile int isDisposed;

        protected bool IsDisposed => isDisposed != 0;

        /// <inheritdoc/>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(disposing: true);
        }

        /// <summary>
        /// Disposes all resources held by the instance.
        /// </summary>
        /// <param name="disposing"><c>true</c> if called by <see cref="Dispose()"/>, otherwise <c>false</c>.</param>
        protected void Dispose(bool disposing)
        {
            // Only the first caller flips 0 to 1, so OnDispose runs at most once even under
            // concurrent calls.
            if (Interlocked.CompareExchange(ref isDisposed, 1, 0) == 0)
                OnDispose(disposing);
        }

        protected virtual void OnDispose(bool disposing)
        {
        }
    }
}
