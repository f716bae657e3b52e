/*
 * Serializes tests with a one-slot semaphore: Wait blocks until the slot is free, then forces a
 * full garbage collection and runs pending finalizers, and each Wait must be matched by Release.
 */
using System;
using System.Threading;

namespace Velteto.Quantities;

public static class UnitTestHelper
{
    private static readonly SemaphoreSlim semaphore = new(1, 1);

    public static void Wait()
    {
        Wait(Timeout.InfiniteTimeSpan);
    }

    public static void Wait(TimeSpan timeout)
    {
        if (!semaphore.Wait(timeout))
        {
            throw new TimeoutException("UnitTestHelper.Wait run into timeout");
        }

        GC.Collect();
        GC.WaitForPendingFinalizers();
    }

    public static void Release()
    {
        semaphore.Release();
    }
}
