namespace Velteto.CmcSwift.Presentation.Controls;

/// <summary>
/// The title bar of a page; its look (back button and title) comes from the PageHeader style.
/// </summary>
public class PageHeader : ContentView
{
    public static readonly BindableProperty HasBackNavigationProperty = BindableProperty.Create(
        nameof(HasBackNavigation), typeof(bool), typeof(PageHeader), true);

    /// <summary>
    /// Whether the back button is offered; it is enabled only while the shell can navigate back.
    /// </summary>
    public bool HasBackNavigation
    {
        get => (bool)GetValue(HasBackNavigationProperty);
        set => SetValue(HasBackNavigationProperty, value);
    }
}
