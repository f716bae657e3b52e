/*
 * Caches once whether Android API 30 or newer is running, as an analyzer platform guard.
 */
namespace Velteto.CmcSwift.MauiSystem.Platforms.Android;

internal static class AndroidGuard
{
    [System.Runtime.Versioning.SupportedOSPlatformGuard("android30.0")]
    public static bool IsApi30OrGreater { get; } 
                    = OperatingSystem.IsAndroidVersionAtLeast(30);
}
