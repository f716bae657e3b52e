/*
 * Produces resource info bytes from a mode, a challenge and an optional variant.
 */
namespace Velteto.TestSetControl.Interfaces.IResourceManagement
{
    public interface IResourceInfoService
    {
        byte[] GetResourceInfo(int mode, int challenge, int variant = 0);
    }
}
