/*
 * Gives templated views a command-style click: a bindable Command and CommandParameter, plus a
 * Clicked event. A click passed to SendClicked runs the command with the parameter and then raises
 * Clicked, but only while the view is enabled. The enabled state includes the command's
 * CanExecute. It is worked out again whenever the command, its parameter or the command's
 * CanExecuteChanged signal changes.
 */
namespace Velteto.Maui.Controls;

using System;
using System.ComponentModel;
using System.Windows.Input;
using Microsoft.Maui.Controls;

public abstract class OCommandView : OContentView
{
    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(
            nameof(Command),
            typeof(ICommand),
            typeof(OCommandView),
            null,
            propertyChanged: static (b, o, n) => ((OCommandView)b).OnCommandChanged(o, n));

    public static readonly BindableProperty CommandParameterProperty =
        BindableProperty.Create(
            nameof(CommandParameter),
            typeof(object),
            typeof(OCommandView),
            null,
            propertyChanged: static (b, _, _) => ((OCommandView)b).OnCommandParameterChanged());

    public event EventHandler? Clicked;

    public ICommand? Command
    {
        get => (ICommand?)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public object? CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void SendClicked()
    {
        // IsEnabled already includes CanExecute through IsEnabledCore, so a disabled view, or a
        // command that refuses the current parameter, skips both the command and Clicked.
        if (!IsEnabled) return;

        Command?.Execute(CommandParameter);
        PropagateUpClicked();
    }

    private void PropagateUpClicked() => Clicked?.Invoke(this, EventArgs.Empty);

    /// <summary>
    /// A null command counts as executable: null?.CanExecute yields null, and null != false is
    /// true, so only an explicit false from CanExecute disables the view.
    /// </summary>
    protected override bool IsEnabledCore => base.IsEnabledCore && Command?.CanExecute(CommandParameter) != false;

    private void OnCommandChanged(object? oldValue, object? newValue)
    {
        // Unsubscribing the old command stops a replaced command from still refreshing this view's
        // enabled state.
        if (oldValue is ICommand oldCommand) oldCommand.CanExecuteChanged -= OnCommandCanExecuteChanged;
        if (newValue is ICommand newCommand)
        {
            newCommand.CanExecuteChanged += OnCommandCanExecuteChanged;
        }
        // Re-evaluates at once, since the new command may already be non-executable and a null
        // one no longer disables.
        OnCommandCanExecuteChanged();
    }

    /// <summary>
    /// CanExecute is asked with the current parameter, so a new parameter can change the enabled
    /// state without the command signalling.
    /// </summary>
    private void OnCommandParameterChanged() => OnCommandCanExecuteChanged();

    /// <summary>
    /// The optional arguments let one method serve both as the CanExecuteChanged handler and as a
    /// direct call.
    /// </summary>
    private void OnCommandCanExecuteChanged(object? sender = null, EventArgs? e = null) => RefreshIsEnabledProperty();
}
