/*
 * Exposes the Android resource designer class under this library's namespace.
 */
namespace Velteto.Maui.Controls
{
    public class Resource : _Microsoft.Android.Resource.Designer.Resource
    {
    }
}
