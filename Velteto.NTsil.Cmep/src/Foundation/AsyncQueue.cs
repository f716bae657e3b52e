/*
 * Unbounded async FIFO queue in which a semaphore counts the queued items, so Dequeue waits
 * without blocking a thread until Enqueue has added one.
 */
namespace Velteto.NTsil.Cmep.Foundation;

using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

internal class AsyncQueue<T>
{
    private readonly SemaphoreSlim semaphore;
    private readonly ConcurrentQueue<T> queue;

    public AsyncQueue()
    {
        this.semaphore = new SemaphoreSlim(0);
        this.queue = new ConcurrentQueue<T>();
    }

    public void Enqueue(T item)
    {
        // The item is added before Release, so a woken waiter always finds something to dequeue.
        this.queue.Enqueue(item);
        this.semaphore.Release();
    }

    public async Task<T> Dequeue(CancellationToken cancellation = default)
    {
        // Each successful wait consumes one count, matching exactly one earlier Enqueue.
        await this.semaphore.WaitAsync(cancellation).ConfigureAwait(false);
        if (this.queue.TryDequeue(out var item))
            return item;
        throw new InvalidOperationException("Race-condition: This should never happen");
    }

    public T[] ToArray() => this.queue.ToArray();
}
