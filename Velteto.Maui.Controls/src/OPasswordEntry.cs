using System.Runtime.CompilerServices;
#if ANDROID
using Android.Text.Method;
#endif
using Microsoft.Maui.Handlers;

namespace Velteto.Maui.Controls;

/// <summary>
/// Password entry whose template button toggles between masked and plain text on the native Android
/// view.
/// </summary>
public class OPasswordEntry : OTextEntry
{
    private readonly Command toggleShowPasswordCommand;

    public static readonly BindableProperty ShowPasswordProperty = BindableProperty.Create(nameof(ShowPassword), typeof(bool), typeof(OPasswordEntry), default, BindingMode.OneWay, propertyChanged: (b, _, _) => ((OPasswordEntry)b).OnShowPasswordPropertyChanged());

    public OPasswordEntry()
    {
        // The toggle is only executable while the control is enabled; the IsEnabled change below
        // refreshes that.
        toggleShowPasswordCommand = new Command(execute: () => ShowPassword = !ShowPassword, canExecute: () => IsEnabled);
    }

    public bool ShowPassword
    {
        get => (bool)GetValue(ShowPasswordProperty);
        set => SetValue(ShowPasswordProperty, value);
    }

    protected override async void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        var button = this.GetTemplateChildOrThrow<OButton>("showPasswordButton");
        // The command is assigned one dispatcher turn after the template is applied, not inside
        // OnApplyTemplate itself.
        await Task.Yield();
        button.Command = toggleShowPasswordCommand;
    }

    protected override void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        if (propertyName == nameof(IsEnabled))
            toggleShowPasswordCommand.ChangeCanExecute();
    }

    /// <summary>
    /// Null removes the transformation so the text shows in plain; the password method masks it.
    /// Does nothing while the inner entry has no handler.
    /// </summary>
    private void OnShowPasswordPropertyChanged()
    {
#if ANDROID
        if (Entry?.Handler is EntryHandler handler)
            handler.PlatformView.TransformationMethod = ShowPassword ? null : PasswordTransformationMethod.Instance;
#endif
    }
}
