/*
 * Edits a QuantityBase through the templated inner "entry". The entry text mirrors
 * Quantity.DisplayText, and typed text is committed on Completed or Unfocused by CommitValue.
 * CommitValue tries the text on a clone first and changes the bound quantity only when parsing and
 * the min/max check both pass. UpdateState derives IsInvalid from Quantity.HasErrors and sets
 * VisualState from it, while an OValidationOverlay lists the DisplayText errors while the entry
 * has focus. Weak PropertyChanged and ErrorsChanged subscriptions are replaced on every Quantity
 * change. Both Quantity changes and commits read Entry, so the template has to be applied first.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using System.Waf.Foundation;
using Microsoft.Maui.Handlers;
using Velteto.Quantities;

namespace Velteto.Maui.Controls;

/// <summary>
/// Entry for quantities.
/// </summary>
public class OQuantityEntry : OContentView
{
    /// <summary>A shared bindable property for quantities.</summary>
    public static readonly BindableProperty QuantityProperty = BindableProperty.Create(
        nameof(Quantity), typeof(QuantityBase), typeof(OQuantityEntry), defaultBindingMode: BindingMode.OneWay, 
        propertyChanged: (b, _, _) => ((OQuantityEntry)b).OnQuantityChanged());

    public static readonly BindableProperty HideTextWhenDisabledProperty = BindableProperty.Create(nameof(HideTextWhenDisabled), typeof(bool), typeof(OQuantityEntry), false,
        defaultBindingMode: BindingMode.OneWay);

    /// <summary>
    /// Set only by UpdateState; outside code can read IsInvalid but cannot set it.
    /// </summary>
    private static readonly BindablePropertyKey IsInvalidPropertyKey = BindableProperty.CreateReadOnly(nameof(IsInvalid), typeof(bool), typeof(OQuantityEntry), false,
        defaultBindingMode: BindingMode.OneWayToSource);

    public static readonly BindableProperty IsInvalidProperty = IsInvalidPropertyKey.BindableProperty;

    /// <summary>
    /// Set only by UpdateState from the invalid, enabled and focused state.
    /// </summary>
    private static readonly BindablePropertyKey VisualStatePropertyKey = BindableProperty.CreateReadOnly(nameof(VisualState), typeof(OQuantityEntryVisualState), typeof(OQuantityEntry),
        OQuantityEntryVisualState.Normal, defaultBindingMode: BindingMode.OneWayToSource);

    public static readonly BindableProperty VisualStateProperty = VisualStatePropertyKey.BindableProperty;

    private OQuantityInnerEntry? entry;
    private IWeakEventProxy? quantityPropertyChangedProxy;
    private IWeakEventProxy? quantityErrorsChangedProxy;
    /// <summary>
    /// Blocks a nested CommitValue that starts while a commit is already running.
    /// </summary>
    private bool isCommitRunning;
    /// <summary>
    /// Non-null only while an overlay is shown; HideValidationMessage clears it.
    /// </summary>
    private OValidationOverlay? validationOverlay;

    /// <summary>
    /// Gets or sets the quantity that is entered.
    /// </summary>
    public QuantityBase? Quantity
    {
        get => (QuantityBase?)GetValue(QuantityProperty);
        set => SetValue(QuantityProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether the text will be removed when the OQuantityEntry is disabled.
    /// </summary>
    public bool HideTextWhenDisabled
    {
        get => (bool)GetValue(HideTextWhenDisabledProperty);
        set => SetValue(HideTextWhenDisabledProperty, value);
    }

    public bool IsInvalid
    {
        get => (bool)GetValue(IsInvalidProperty);
        private set => SetValue(IsInvalidPropertyKey, value);
    }

    public OQuantityEntryVisualState VisualState
    {
        get => (OQuantityEntryVisualState)GetValue(VisualStateProperty);
        private set => SetValue(VisualStatePropertyKey, value);
    }

    private OQuantityInnerEntry Entry => this.entry ?? throw new InvalidOperationException("entry is null; probably no control template applied.");

    private void OnQuantityChanged()
    {
        // Both subscriptions to the previous quantity are dropped before the new one is observed.
        quantityPropertyChangedProxy?.Remove();
        quantityPropertyChangedProxy = null;
        quantityErrorsChangedProxy?.Remove();
        quantityErrorsChangedProxy = null;

        UpdateState();
        UpdateEntryText();

        if (Quantity is not null)
        {
            quantityPropertyChangedProxy = WeakEvent.PropertyChanged.Add(Quantity, QuantityPropertyChanged);
            quantityErrorsChangedProxy = WeakEvent.ErrorsChanged.Add(Quantity, QuantityErrorsChanged);
        }
    }

    private void QuantityPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Only DisplayText changes resync the entry; other property changes are ignored.
        if (e.PropertyName == nameof(QuantityBase.DisplayText))
            UpdateEntryText();
    }

    private void QuantityErrorsChanged(object? sender, DataErrorsChangedEventArgs e)
    {
        // Only errors reported for DisplayText change the validation state.
        if (e.PropertyName == nameof(QuantityBase.DisplayText))
            UpdateState();
    }

    protected override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        this.entry = this.GetTemplateChildOrThrow<OQuantityInnerEntry>("entry");
        // Each template application subscribes these handlers on the new inner entry.
        // HandlerChanged reapplies native styling whenever the platform view is attached.
        entry.HandlerChanged += EntryHandlerChanged;
        entry.Completed += EntryCompleted;
        entry.Focused += EntryFocused;
        entry.Unfocused += EntryUnfocused;
    }

    private void EntryHandlerChanged(object? sender, EventArgs e)
    {
        OTextEntry.InitNativeStyling(Entry);
    }

    private void EntryFocused(object? sender, FocusEventArgs e)
    {
        // Focus can move VisualState to Focused, and an overlay opens right away if the value is
        // already invalid.
        UpdateState();
        ShowOrHideValidationMessage();
    }

    private void EntryUnfocused(object? sender, FocusEventArgs e)
    {
        UnfocusEntry();
    }

    private void EntryCompleted(object? sender, EventArgs e)
    {
        CommitValue();
    }

    internal void UnfocusEntry()
    {
        // The commit runs first, so UpdateState sees the errors of the newly committed value
        // before the overlay is closed.
        CommitValue();
        UpdateState();
        HideValidationMessage();
    }

    public Exception? CommitValue()
    {
        // When the unfocus event occurs because of validation errors, the focus changes again.
        // Therefore, this nested call (which can also happen with a modal dialog) has to be ignored.
        if (Quantity is null || isCommitRunning)
            return null;

        // The finally block clears this flag even when the clone or the commit throws.
        isCommitRunning = true;

        Exception? exception = null;

        // Writes the entry text only when it is non-empty and differs from the current text, so
        // clearing the entry leaves the quantity unchanged. A parse failure is recorded and shown
        // in an alert that is not awaited.
        void TrySetDisplayText(QuantityBase quantity)
        {
            try
            {
                if (quantity.DisplayText != Entry.Text && !string.IsNullOrEmpty(Entry.Text))
                    quantity.DisplayText = Entry.Text;
            }
            catch (Exception ex)
            {
                exception = ex;
                Application.Current!.MainPage!.DisplayAlert(Properties.Resources.ValidationTitle, Properties.Resources.ValidationFormatIncorrect, Properties.Resources.Ok);
            }
        }

        try
        {
            // Trying the text on a clone keeps a rejected value away from the bound Quantity.
            // Example: if the clone fails the min/max check, a FormatException is returned and
            // Quantity stays unchanged.
            var quantityClone = Quantity.Clone();

            TrySetDisplayText(quantityClone);

            // The range is checked only when the text actually changed the value.
            if (exception is null && quantityClone.DisplayText != Quantity.DisplayText)
            {
                string error = quantityClone.GetMinMaxError();
                if (!string.IsNullOrEmpty(error))
                {
                    exception = new FormatException(error);
                    Application.Current!.MainPage!.DisplayAlert(Properties.Resources.ValidationTitle, error, Properties.Resources.Ok);
                }
            }

            if (exception is null)
                TrySetDisplayText(Quantity);

            // Rewrites the entry from Quantity every time, which replaces rejected input with the
            // previous text and shows accepted input in its formatted form.
            UpdateEntryText();
        }
        finally
        {
            isCommitRunning = false;
        }

        return exception;
    }

    private void UpdateEntryText()
    {
        Entry.Text = Quantity?.DisplayText;
    }

    private void UpdateState()
    {
        // A null Quantity counts as valid.
        bool isInvalid = Quantity?.HasErrors ?? false;

        // Captured before the assignment so a flip in validity can be detected below.
        bool invalidStateChanged = IsInvalid != isInvalid;
        IsInvalid = isInvalid;

        #pragma warning disable IDE0066
        // The arms are checked in order: Invalid takes priority over Disabled, which takes
        // priority over Focused.
        VisualState = this switch
        {
            { IsInvalid: true } => OQuantityEntryVisualState.Invalid,
            { IsEnabled: false } => OQuantityEntryVisualState.Disabled,
            {
                Entry:
                {
                    IsFocused: true
                }
            } => OQuantityEntryVisualState.Focused,
            _ => OQuantityEntryVisualState.Normal
        };
        #pragma warning restore IDE0066

        // The overlay is opened or closed only when validity flips while the entry has focus;
        // otherwise an open overlay just gets its text refreshed.
        if (invalidStateChanged && Entry.IsFocused)
            ShowOrHideValidationMessage();
        else
            UpdateErrorText();
    }

    public void IncrementQuantity()
    {
        // Steps by 100 units of the display resolution.
        AddQuantity(100);
    }

    public void DecrementQuantity()
    {
        AddQuantity(-100);
    }

    private void AddQuantity(int offset)
    {
        if (Quantity == null)
            return;

        // Pending text is committed first so the step applies to what the user typed.
        CommitValue();
        // Example: offset 100, resolution 0.01 and Factor 1 give a step of 1; with Factor 1000 the
        // step becomes 0.001.
        double oneDisplayUnit = offset * Quantity.GetDisplayResolution() / Quantity.Multiplier.Factor;
        var clone = Quantity.Clone();
        clone.DisplayValue = Quantity.DisplayValue + oneDisplayUnit;
        // A step that breaks min/max is dropped without an alert.
        if (string.IsNullOrEmpty(clone.GetMinMaxError()))
            Quantity.DisplayValue = clone.DisplayValue;
    }

    private void ShowOrHideValidationMessage()
    {
        if (IsInvalid)
        {
            // The previous overlay is closed first so at most one is open at a time.
            HideValidationMessage();
            validationOverlay = new OValidationOverlay();
            // The text is filled before Show, while validationOverlay is already assigned.
            UpdateErrorText();
            validationOverlay.Show(this);
        }
        else
        {
            HideValidationMessage();
        }
    }

    private void UpdateErrorText()
    {
        if (validationOverlay is null)
            return;

        // Errors are joined one per line; a null Quantity gives empty text.
        validationOverlay.ErrorText = string.Join(Environment.NewLine, Quantity?.GetErrors(nameof(QuantityBase.DisplayText)) ?? Array.Empty<ValidationResult>());
    }

    private void HideValidationMessage()
    {
        if (validationOverlay is null)
            return;

        validationOverlay.Close();
        // Setting the field to null makes UpdateErrorText and later hide calls do nothing.
        validationOverlay = null;
    }

    protected override void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        // Enabling or disabling the control recomputes VisualState.
        if (propertyName == nameof(IsEnabled))
            UpdateState();
    }
}
