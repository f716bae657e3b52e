using System.Globalization;
using Velteto.CmcSwift.Applications.Services;

namespace Velteto.CmcSwift.MauiSystem.Platforms.Android.Services;

/// <summary>
/// Sets the phone's language as the UI culture of every thread, so the resource classes look up
/// their texts in it.
/// </summary>
public sealed class LocalizationService : ILocalizationService
{
    public void Initialize()
    {
        var culture = GetCurrentCulture();
        CultureInfo.DefaultThreadCurrentUICulture = culture;
        CultureInfo.CurrentUICulture = culture;
    }

    private static CultureInfo GetCurrentCulture()
    {
#if ANDROID
        // The .NET runtime on Android does not follow the phone's language; Java's default locale
        // does.
        try
        {
            return new CultureInfo(Java.Util.Locale.Default.ToLanguageTag());
        }
        catch (CultureNotFoundException)
        {
            return new CultureInfo(Java.Util.Locale.Default.Language);
        }
#else
        return CultureInfo.CurrentUICulture;
#endif
    }
}
