namespace Velteto.CmcSwift.Presentation.Controls;

/// <summary>
/// A menu laid over the page: toggled by the menu button and closed when the page is left.
/// </summary>
public class PopupMenu : ContentView
{
    public PopupMenu()
    {
        IsVisible = false;
    }

    public Task ToggleMenu()
    {
        IsVisible = !IsVisible;
        return Task.CompletedTask;
    }

    public Task CloseMenu()
    {
        IsVisible = false;
        return Task.CompletedTask;
    }
}
