using System;
using System.Threading;

namespace Velteto.TestSetControl.Foundation
{
    
    internal static class ThreadHelper
    {

        /// <summary>
        /// Determines whether called from specified thread
        /// </summary>
        public static bool CheckAccess(Thread expectedThread)
        {
            // Compares by reference, so only the exact Thread instance counts as a match.
            return ReferenceEquals(expectedThread, Thread.CurrentThread);
        }

        /// <summary>
        /// Ensures that called from specified thread, throws exception otherwise
        /// </summary>
        public static void VerifyAccess(this Thread expectedThread)
        {
            if (!CheckAccess(expectedThread))
            {
                throw new InvalidOperationException("The operation is not thread-safe and yet it's called from the wrong thread.");
            }
        }
    }
}
