namespace Velteto.CmcSwift.Presentation.Controls;

/// <summary>
/// The title bar of a page; its look (back button and title) comes from the PageHeader style.
/// </summary>
public class PageHeader : ContentView
{
    public static readonly BindableProperty HasBackNavigationProperty = BindableProperty.Create(
        nameof(HasBackNavigation), typeof(bool), typeof(PageHeader), true);

    public static readonly BindableProperty AlwaysBackNavigationProperty = BindableProperty.Create(
        nameof(AlwaysBackNavigation), typeof(bool), typeof(PageHeader), false);

    /// <summary>
    /// Whether the back button is offered; it is enabled only while the shell can navigate back.
    /// </summary>
    public bool HasBackNavigation
    {
        get => (bool)GetValue(HasBackNavigationProperty);
        set => SetValue(HasBackNavigationProperty, value);
    }

    /// <summary>
    /// Whether the back button stays while the test set executes; an execution page hides it otherwise.
    /// </summary>
    public bool AlwaysBackNavigation
    {
        get => (bool)GetValue(AlwaysBackNavigationProperty);
        set => SetValue(AlwaysBackNavigationProperty, value);
    }
}
