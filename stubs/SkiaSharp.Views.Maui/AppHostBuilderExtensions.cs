// Stand-in for SkiaSharp.Views.Maui (not served here): written from the project's calls.
namespace SkiaSharp.Views.Maui.Controls.Hosting;

public static class AppHostBuilderExtensions
{
    /// <summary>
    /// No Skia view is built here, so there are no handlers to register; the builder is handed on
    /// for the next Use call.
    /// </summary>
    public static MauiAppBuilder UseSkiaSharp(this MauiAppBuilder builder) => builder;
}
