/*
 * A page base that draws its chrome through a PageGrid, which a control template creates. The grid
 * holds the page content in its middle row, an optional title view above it, a footer view below
 * it, and overlays over the title and content rows. The grid exists only once the template is
 * applied. TitleView, FooterView, BindingContext and overlay calls reach it through PageGrid,
 * which throws until then. The page hides the bar of a hosting NavigationPage and raises
 * BackButtonPressed after the base back-button handling.
 */
namespace Velteto.Maui.Controls;

using System;
using System.Runtime.CompilerServices;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

public class OContentPage : ContentPage, IPageOverlay
{
    public static readonly BindableProperty TopBarColorProperty =
        BindableProperty.Create(
            nameof(TopBarColor),
            typeof(Color),
            typeof(OContentPage),
            OColors.VeltetoBlue);

    public static readonly BindableProperty BottomBarColorProperty =
        BindableProperty.Create(
            nameof(BottomBarColor),
            typeof(Color),
            typeof(OContentPage),
            Colors.White);

    public static readonly BindableProperty TitleViewProperty =
        BindableProperty.Create(
            nameof(TitleView),
            typeof(IView),
            typeof(OContentPage),
            null);

    public static readonly BindableProperty FooterViewProperty =
        BindableProperty.Create(
            nameof(FooterView),
            typeof(IView),
            typeof(OContentPage),
            null);

    private PageGrid? pageGrid;

    public OContentPage()
    {
        BackgroundColor = OColors.VeltetoBlue;
        NavigationPage.SetHasNavigationBar(this, false);

        // The factory runs when the template is applied and stores the grid it creates, which
        // PageGrid then returns; subclasses change the grid by overriding CreatePageGrid.
        ControlTemplate = new ControlTemplate(() =>
        {
            pageGrid = CreatePageGrid();
            return pageGrid;
        });
    }

    /// <summary>
    /// Throws instead of returning null, so a title, footer, binding context or overlay change that
    /// arrives before the template is applied stops with this message.
    /// </summary>
    private protected PageGrid PageGrid => pageGrid ?? throw new InvalidOperationException("ControlTemplate was not yet applied. PageGrid is null.");

    public Color TopBarColor
    {
        get => (Color)GetValue(TopBarColorProperty);
        set => SetValue(TopBarColorProperty, value);
    }

    public Color BottomBarColor
    {
        get => (Color)GetValue(BottomBarColorProperty);
        set => SetValue(BottomBarColorProperty, value);
    }

    public IView? TitleView
    {
        get => (IView?)GetValue(TitleViewProperty);
        set => SetValue(TitleViewProperty, value);
    }

    public IView? FooterView
    {
        get => (IView?)GetValue(FooterViewProperty);
        set => SetValue(FooterViewProperty, value);
    }

    public event EventHandler? BackButtonPressed;

    public void AddOverlay(IView overlay) => PageGrid.AddOverlay(overlay);

    public void RemoveOverlay(IView overlay) => PageGrid.RemoveOverlay(overlay);

    protected virtual PageGrid CreatePageGrid() => new DefaultPageGrid();

    /// <summary>
    /// Only the two view properties are pushed into the grid, and the push goes through PageGrid,
    /// so setting them before the template exists throws.
    /// </summary>
    protected override void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        if (propertyName == nameof(TitleView)) PageGrid.TitleView = TitleView;
        if (propertyName == nameof(FooterView)) PageGrid.FooterView = FooterView;
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        // The grid gets the page's binding context explicitly, so title and footer views hosted in
        // it bind against the same data as the page.
        PageGrid.BindingContext = BindingContext;
    }

    protected override bool OnBackButtonPressed()
    {
        // The base result is kept and returned unchanged; the event is raised afterwards whether
        // or not the base handled the press.
        var returnValue = base.OnBackButtonPressed();
        BackButtonPressed?.Invoke(this, EventArgs.Empty);
        return returnValue;
    }

    /// <summary>
    /// The grid used when CreatePageGrid is not overridden; it adds nothing to PageGrid.
    /// </summary>
    private sealed class DefaultPageGrid : PageGrid;
}
