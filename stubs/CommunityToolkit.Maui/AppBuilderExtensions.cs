// Stand-in for CommunityToolkit.Maui (not served by any registry): written from the project's calls.
namespace CommunityToolkit.Maui;

public static class AppBuilderExtensions
{
    /// <summary>
    /// The stand-in's controls are composed of plain MAUI views, so there are no handlers or
    /// services to register; the builder is handed on for the next Use call.
    /// </summary>
    public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
}
