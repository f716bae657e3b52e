using System.Buffers.Binary;
using System.Text;
using Velteto.TestSetControl.Interfaces.IResourceManagement;

namespace Velteto.CmcSwift.Presentation.Services;

/// <summary>
/// The registration the app sends to a test set before it locks resources: the app's name with
/// the mode, the test set's challenge and the variant, so one registration answers one challenge.
/// </summary>
internal sealed class TestSetResourceInfo : IResourceInfoService
{
    private static readonly byte[] clientName = Encoding.UTF8.GetBytes("CMC Swift");

    public byte[] GetResourceInfo(int mode, int challenge, int variant = 0)
    {
        var result = new byte[12 + clientName.Length];
        BinaryPrimitives.WriteInt32BigEndian(result.AsSpan(0), mode);
        BinaryPrimitives.WriteInt32BigEndian(result.AsSpan(4), challenge);
        BinaryPrimitives.WriteInt32BigEndian(result.AsSpan(8), variant);
        clientName.CopyTo(result.AsSpan(12));
        return result;
    }
}
