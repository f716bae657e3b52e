/*
 * Base class that runs OnDispose once, however many times or from however many threads Dispose is
 * called.
 */
using System.Threading;

namespace Velteto.TestSetControl.Foundation
{
    
    internal abstract class DisposableObject : System.IDisposable
    {
        private volatile int isDisposed;

        protected bool IsDisposed => isDisposed != 0;


        public void Dispose()
        {
            // Spec:   http://msdn.microsoft.com/en-us/library/system.gc.suppressfinalize.aspx
            System.GC.SuppressFinalize(this);

            Dispose(true);
        }

        protected void Dispose(bool disposing)
        {
            // CompareExchange moves the flag from 0 to 1 atomically; only the call that sees the
            // old value 0 goes on, so later or racing calls return at once.
            var oldIsDisposed = Interlocked.CompareExchange(ref isDisposed, 1, 0);
            if (oldIsDisposed != 0)
            {
                return;
            }
        
            OnDispose(disposing);
        }

        protected virtual void OnDispose(bool disposing)
        {
        }
    }
}
