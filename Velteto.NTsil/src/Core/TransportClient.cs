/*
 * Base for transport clients: subclasses supply connection state, connecting and the stream, while
 * the base makes disposal idempotent and routes it to OnDispose.
 */
namespace Velteto.NTsil.Core;

public abstract class TransportClient : IDisposable
{
    volatile int isDisposed;

    public abstract bool IsConnected { get; }

    public abstract Task Connect(CancellationToken cancellation);

    public abstract Stream GetStream();

    public void Dispose()
    {
        GC.SuppressFinalize(this); // CA1816
        Dispose(true);
    }

    protected void Dispose(bool disposing)
    {
        // Only the first caller passes this compare-exchange, so OnDispose runs at most once even
        // under concurrent Dispose calls.
        if (Interlocked.CompareExchange(ref this.isDisposed, 1, 0) != 0)
        {
            return;
        }

        OnDispose(disposing);
    }

    protected virtual void OnDispose(bool disposing)
    {
    }
}
