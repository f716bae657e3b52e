using Velteto.CmcSwift.Presentation.Services;

namespace Velteto.CmcSwift.MauiSystem.Platforms.Android.Services;

/// <summary>
/// Status bar colour shows whether a test is running; notch and home indicator are always
/// reported absent here.
/// </summary>
public sealed class DevicePresentationService : IDevicePresentationService
{
    public void SetSystemStatusBarColor(Boolean isExecuting)
    {
#if ANDROID
        // Red-tinted while a test runs, blue otherwise.
        var statusBarColor = isExecuting ? "#ffa61021" : "#ff12579b";
        MainActivity.Current?.Window?.SetStatusBarColor(global::Android.Graphics.Color.ParseColor(statusBarColor));
#endif
    }

    public Boolean HasNotch()
    {
        return false;
    }

    public Boolean HasHomeIndicator()
    {
        return false;
    }
}
