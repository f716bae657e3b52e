/*
 * A NavigationPage that tracks whether a back step is possible. It shows this as the read-only
 * CanNavigateBack and as the enabled state of NavigateBackCommand. Navigate goes to an object by
 * pushing it, or by popping back to it when it is already on the stack. CanNavigateBack is
 * recomputed from the stack depth after each push and pop, and each change re-evaluates the
 * command. The back button first raises the static BackButtonPressing event, where any handler can
 * cancel it.
 */
namespace Velteto.Maui.Controls;

using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Waf.Foundation;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using static Microsoft.Maui.Controls.BindableProperty;

public class ONavigationPage : NavigationPage
{
    private readonly Command navigateBackCommand;

    private bool isFirstPage = true;

    public ONavigationPage(Page root) : base(root)
    {
        navigateBackCommand = new Command(execute: () => NavigateBack(), canExecute: () => CanNavigateBack);
        Pushed += OnPushed;
        Popped += OnPopped;
    }

    private static readonly BindablePropertyKey CanNavigateBackPropertyKey =
        CreateReadOnly(
            nameof(CanNavigateBack),
            typeof(bool),
            typeof(ONavigationPage),
            false);

    public static readonly BindableProperty CanNavigateBackProperty = CanNavigateBackPropertyKey.BindableProperty;

    public ICommand NavigateBackCommand => navigateBackCommand;

    public bool CanNavigateBack
    {
        get => (bool)GetValue(CanNavigateBackProperty);
        private set => SetValue(CanNavigateBackPropertyKey, value);
    }

    internal static event CancelEventHandler? BackButtonPressing;

    public virtual async Task Navigate(object page)
    {
        // After the first navigation the root page from the constructor is removed, so the first
        // navigated page becomes the new root and CanNavigateBack becomes false. If the first
        // target is the root itself, the early return keeps it, but the flag is already cleared.
        var wasFirstPage = isFirstPage;
        isFirstPage = false;

        var navi = Navigation;
        // An object that is not on the stack is pushed and must be a Page, or the cast below
        // throws.
        var index = CollectionHelper.IndexOf(navi.NavigationStack, page);
        if (index >= 0)
        {
            if (index == navi.NavigationStack.Count - 1) return;

            // Example: stack A,B,C,D with target B (index 1) gives removeCount = 4-1-2 = 1. That
            // removes C, the page under the top, leaving A,B,D, and PopAsync then drops D so B is
            // on top.
            var removeCount = navi.NavigationStack.Count - index - 2;
            for (var i = 0; i < removeCount; i++)
            {
                navi.RemovePage(navi.NavigationStack[^2]);
            }

            await navi.PopAsync();
        }
        else
        {
            await navi.PushAsync((Page)page);
        }

        // Refreshed after the root is removed, because the Pushed handler ran while the root was
        // still on the stack and set the value to true.
        if (wasFirstPage)
        {
            navi.RemovePage(navi.NavigationStack[0]);
            UpdateCanNavigateBack();
        }
    }

    public virtual Task NavigateBack() => Navigation.PopAsync();

    protected override bool OnBackButtonPressed()
    {
        var args = new CancelEventArgs();
        BackButtonPressing?.Invoke(this, args);

        // Returning true reports the press as handled, so the base handling is skipped.
        if (args.Cancel) return true;

        return base.OnBackButtonPressed();
    }

    protected override void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        // The command's CanExecute reads CanNavigateBack, so ChangeCanExecute is raised here to
        // let bound controls refresh.
        if (propertyName == nameof(CanNavigateBack)) navigateBackCommand.ChangeCanExecute();
    }

    private void UpdateCanNavigateBack()
    {
        CanNavigateBack = Navigation.NavigationStack.Count > 1;
    }

    private void OnPushed(object? sender, NavigationEventArgs e)
    {
        UpdateCanNavigateBack();
    }

    private void OnPopped(object? sender, NavigationEventArgs e)
    {
        UpdateCanNavigateBack();
    }
}
