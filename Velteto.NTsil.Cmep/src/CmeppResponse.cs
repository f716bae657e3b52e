/*
 * Immutable status and payload bytes, taken from a reply's Param1 and data or from a pushed
 * message.
 */
namespace Velteto.NTsil.Cmep;


public class CmeppResponse
{
    public CmeppResponse(int status, byte[] result)
    {
        this.Status = status;
        this.Result = result;
    }
    public int Status { get; }
    public byte[] Result { get; }
}
