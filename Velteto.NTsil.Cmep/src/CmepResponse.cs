/*
 * Immutable pair of an integer status and a text result, set once by the constructor.
 */
namespace Velteto.NTsil.Cmep;


public class CmepResponse
{
    public CmepResponse(int status, string result)
    {
        this.Status = status;
        this.Result = result;
    }
    public int Status { get; }
    public string Result { get; }
}
