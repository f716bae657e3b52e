/*
 * Turns a navigation page into a shell view that raises NavigationCompleted after each push or
 * pop, reporting the page then on top; the explicit BindingContext hands the interface's context
 * straight to the page's own.
 */
using System.Waf.Applications;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.Maui.Controls;
namespace Velteto.CmcSwift.Presentation.Views;

public partial class ShellView : ONavigationPage, IShellView
{
    /// <summary>
    /// The empty root page only stands until the first navigation replaces it.
    /// </summary>
    public ShellView() : base(new ContentPage())
    {
        InitializeComponent();
        // Wired in the constructor so every push and pop, including the first, raises
        // NavigationCompleted.
        Pushed += OnPushed;
        Popped += OnPopped;
    }

    public event EventHandler<NavigationCompletedEventArgs>? NavigationCompleted;

    object System.Waf.Applications.IView.BindingContext { get => BindingContext; set => BindingContext = value; }

    #region Functions

    private void OnPushed(object? sender, NavigationEventArgs e)
    {
        NavigationCompleted?.Invoke(this, new NavigationCompletedEventArgs(e.Page));
    }

    private void OnPopped(object? sender, NavigationEventArgs e)
    {
        NavigationCompleted?.Invoke
        (
            this,
            new NavigationCompletedEventArgs
            (
                Navigation.NavigationStack[^1]
            )
        );
    }
    #endregion
}
