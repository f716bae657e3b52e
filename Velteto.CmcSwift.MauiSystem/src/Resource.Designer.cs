using _Microsoft.Android.Resource.Designer;

namespace Velteto.CmcSwift.MauiSystem;

public class Resource : ResourceConstant
{
}
