using System;
using System.Threading;
using System.Windows.Input;
#if ANDROID
using Android.Content;
using Android.Views.InputMethods;
#endif
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;

namespace Velteto.Maui.Controls;

public class OTextEntry : OContentView
{
    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public string Placeholder
    {
        get => (string)GetValue(PlaceholderProperty);
        set => SetValue(PlaceholderProperty, value);
    }

    public int MaxLength
    {
        get => (int)GetValue(MaxLengthProperty);
        set => SetValue(MaxLengthProperty, value);
    }

    public ICommand ReturnCommand
    {
        get => (ICommand)GetValue(ReturnCommandProperty);
        set => SetValue(ReturnCommandProperty, value);
    }

    public object ReturnCommandParameter
    {
        get => GetValue(ReturnCommandParameterProperty);
        set => SetValue(ReturnCommandParameterProperty, value);
    }

    protected Entry Entry { get; private set; }

    public void SelectAll()
    {
        // Null or empty text leaves the cursor and selection untouched.
        if (string.IsNullOrEmpty(Text))
            return;

        // Selection starts at 0 and spans the whole text, for example 5 characters for "hello".
        Entry.CursorPosition = 0;
        Entry.SelectionLength = Text.Length;
    }

    protected override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        Entry = this.GetTemplateChildOrThrow<Entry>("entry");
        Entry.HandlerChanged += EntryHandlerChanged;
        Entry.Unfocused += EntryUnfocused;
    }

    internal static void InitNativeStyling(Entry entry)
    {
#if ANDROID
        var handler = (EntryHandler)entry.Handler;
        if (handler == null)
            return;
        var androidEditText = handler.PlatformView;
        // A transparent background removes the underline the native EditText draws as part of its
        // background. Zero padding removes its built-in inset.
        androidEditText.SetBackgroundColor(Android.Graphics.Color.Transparent);
        androidEditText.SetPadding(0, 0, 0, 0);
#endif
    }

    /// <summary>
    /// Does nothing until the template is applied and Entry is set.
    /// </summary>
    public void Focus() => Entry?.Focus();

    /// <summary>
    /// Native styling has to wait for the handler, because PlatformView is reached through it. This
    /// runs again each time the handler changes.
    /// </summary>
    private void EntryHandlerChanged(object sender, EventArgs e) => InitNativeStyling(Entry);

    /// <summary>
    /// The keyboard is hidden without awaiting the result, so the handler returns at once.
    /// </summary>
    private void EntryUnfocused(object sender, FocusEventArgs e) => Entry.HideSoftInputAsync(CancellationToken.None);

    public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(OTextEntry), null, BindingMode.TwoWay);

    public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(OTextEntry));

    /// <summary>
    /// Defaults to int.MaxValue, so in practice no length limit applies.
    /// </summary>
    public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(OTextEntry), int.MaxValue);

    public static readonly BindableProperty ReturnCommandProperty = BindableProperty.Create(nameof(ReturnCommand), typeof(ICommand), typeof(OTextEntry));

    public static readonly BindableProperty ReturnCommandParameterProperty = BindableProperty.Create(nameof(ReturnCommandParameter), typeof(object), typeof(OTextEntry));
}
