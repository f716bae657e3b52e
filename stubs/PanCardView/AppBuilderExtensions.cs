// Stand-in for PanCardView (CardsView; not served by any registry): written from the project's calls.
namespace PanCardView;

public static class AppBuilderExtensions
{
    /// <summary>
    /// The stand-in's views are composed of plain MAUI views, so there are no handlers to
    /// register; the builder is handed on for the next Use call.
    /// </summary>
    public static MauiAppBuilder UseCardsView(this MauiAppBuilder builder) => builder;
}
