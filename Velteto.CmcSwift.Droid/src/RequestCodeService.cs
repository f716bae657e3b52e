namespace Velteto.CmcSwift.Droid;

/// <summary>
/// Provides thread-safe generation of request codes used as ids for:
/// <em>ActivityResult</em>, <em>PermissionResult</em>, etc.
/// </summary>
public sealed class RequestCodeService
{
    private readonly int minCode;
    private readonly int maxCode;
    private readonly object lockObject = new ();
    private int currentCode;

    /// <summary>
    /// Initializes a new instance of the <see cref="RequestCodeService"/> class.
    /// </summary>
    /// <param name="minCode">The minimum value allowed for code.</param>
    /// <param name="maxCode">The maximum value allowed for code.</param>
    public RequestCodeService(int minCode, int maxCode)
    {
        this.minCode = minCode;
        this.maxCode = maxCode;
        this.currentCode = minCode;
    }

    /// <summary>
    /// Computes next request code.
    /// </summary>
    /// <returns>The next request code within the allowed range.</returns>
    public int NextRequestCode()
    {
        int result;

        // Lock makes sure we work in a thread-safe manner.
        lock (this.lockObject)
        {
            // The first call returns minCode + 1: with 21000..21999 the codes run 21001, 21002 ...
            // 21999, then 21000, then 21001 again.
            result = ++this.currentCode;

            // If we reach maxCode we start counting by minCode again.
            if (result > this.maxCode)
            {
                // After the reset, this call returns minCode itself.
                this.currentCode = this.minCode;
            }

            result = this.currentCode;
        }

        return result;
    }
}
