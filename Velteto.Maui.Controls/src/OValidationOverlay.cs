namespace Velteto.Maui.Controls;

public class OValidationOverlay : OContentView
{
    public static readonly BindableProperty ErrorTextProperty = BindableProperty.Create(
        nameof(ErrorText),
        typeof(string),
        typeof(OValidationOverlay));

    private IPageOverlay? pageOverlay;

    public string? ErrorText
    {
        get => (string?)GetValue(ErrorTextProperty);
        set => SetValue(ErrorTextProperty, value);
    }

    /// <summary>
    /// Shows this view over the nearest IPageOverlay ancestor. Throws if already shown, or if no
    /// such ancestor exists.
    /// </summary>
    public void Show(IVisualTreeElement element)
    {
        if (pageOverlay != null)
        {
            throw new InvalidOperationException("Is already shown");
        }

        pageOverlay = element.GetParent<IPageOverlay>();

        pageOverlay.AddOverlay(this);
    }

    /// <summary>
    /// Does nothing when not shown. Afterwards Show may be called again.
    /// </summary>
    public void Close()
    {
        pageOverlay?.RemoveOverlay(this);
        pageOverlay = null;
    }

    /// <inheritdoc />
    protected override void OnHandlerChanged()
    {
        base.OnHandlerChanged();

#if ANDROID
        if (Handler == null)
        {
            return;
        }

        var v = ((Microsoft.Maui.Handlers.ContentViewHandler)Handler!).PlatformView;

        // A clickable Android view consumes touches, so they do not reach the controls beneath the
        // overlay.
        v.Clickable = true;
        v.Focusable = true;
        v.FocusableInTouchMode = true;
#endif
    }
}
