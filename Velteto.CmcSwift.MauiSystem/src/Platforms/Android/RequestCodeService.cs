/*
 * Hands out request codes that cycle through a fixed range, under a lock.
 */
namespace Velteto.CmcSwift.MauiSystem.Platforms.Android;

public sealed class RequestCodeService
{
    private readonly Int32 minCode;
    private readonly Int32 maxCode;
    private Int32 currentCode;
    private readonly Object lockObject = new();

    public RequestCodeService(Int32 minCode, Int32 maxCode)
    {
        this.minCode = minCode;
        this.maxCode = maxCode;
        this.currentCode = minCode;
    }

    public Int32 NextRequestCode()
    {
        lock (lockObject)
        {
            // Increments before returning, e.g. with 21000..21999 the first code is 21001, and
            // 21999 is followed by 21000.
            if (++currentCode > maxCode)
            {
                currentCode = minCode;
            }
            return currentCode;
        }
    }
}
