// Stand-in for CommunityToolkit.Maui (not served by any registry): written from the project's calls.
namespace CommunityToolkit.Maui.Views;

/// <summary>
/// A view shown over the page. The project only holds a reference to one, so it is a plain content view.
/// </summary>
public class Popup : ContentView
{
}
