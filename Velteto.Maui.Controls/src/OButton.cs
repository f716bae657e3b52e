namespace Velteto.Maui.Controls;

using System.ComponentModel;

/// <summary>
///     Represents a custom control that combines a <see cref="OCommandView"/> and provides button-like functionality.
/// </summary>
/// <remarks>
///     The <see cref="OButton" /> class is derived from <see cref="OCommandView" /> and implements
///     <see cref="IButtonController" /> to handle button press interactions.
///     It provides the ability to track whether it is pressed, trigger events when pressed or released,
///     and applies visual state changes to represent its pressed state.
/// </remarks>
public class OButton : OCommandView, IButtonController
{
    /// <summary>
    /// The visual state name used to describe the button's "Pressed" state.
    /// </summary>
    public const string PressedVisualState = "Pressed";

    /// <summary>
    /// Gets a value indicating whether the button is currently in the pressed state.
    /// </summary>
    /// <value>
    /// <c>true</c> if the button is in the pressed state; otherwise, <c>false</c>.
    /// </value>
    public bool IsPressed => (bool)GetValue(IsPressedProperty);

    /// <summary>
    /// Occurs when the button is pressed.
    /// </summary>
    /// <remarks>
    /// Subscribed event handlers will be invoked whenever this button is pressed.
    /// </remarks>
    public event EventHandler Pressed;

    /// <summary>
    /// Occurs when the button is released.
    /// </summary>
    /// <remarks>This event is triggered when a press action on the button is completed.</remarks>
    public event EventHandler Released;

    /// <inheritdoc />
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void SendPressed()
    {
        // A disabled button ignores presses: no state change, no visual update and no Pressed
        // event.
        if (!IsEnabled)
        {
            return;
        }

        // The pressed flag is set before the visual state changes, because ChangeVisualState reads
        // IsPressed to choose the Pressed state.
        SetIsPressed(true);
        ChangeVisualState();
        PropagateUpPressed();
    }

    /// <inheritdoc />
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void SendReleased()
    {
        // Release is not gated on IsEnabled, so a button disabled while held still clears its
        // pressed state and raises Released.
        SetIsPressed(false);
        ChangeVisualState();
        PropagateUpReleased();
    }

    /// <inheritdoc />
    protected override void ChangeVisualState()
    {
        // Pressed wins only while enabled; a pressed but disabled button falls back to the base
        // states.
        if (IsEnabled && IsPressed)
        {
            VisualStateManager.GoToState(this, PressedVisualState);
        }
        else
        {
            base.ChangeVisualState();
        }
    }

    /// <summary>
    /// The property is read-only to outside code, so it can only be written through its key.
    /// </summary>
    private void SetIsPressed(bool isPressed) => SetValue(IsPressedPropertyKey, isPressed);

    /// <summary>
    /// Invokes the <see cref="Pressed"/> event to indicate that the button has been pressed.
    /// </summary>
    /// <remarks>
    /// This method propagates the <see cref="Pressed"/> event to its subscribers, allowing other parts of the
    /// application to respond to the button press action. It is intended for internal use within the
    /// <see cref="OButton"/> class.
    /// </remarks>
    private void PropagateUpPressed() => Pressed?.Invoke(this, EventArgs.Empty);

    /// <summary>
    /// Raises the <see cref="Released"/> event to indicate that the button has been released.
    /// </summary>
    /// <remarks>
    /// This method is intended for internal use to propagate the release event to any subscribers
    /// listening to the button's release actions.
    /// </remarks>
    private void PropagateUpReleased() => Released?.Invoke(this, EventArgs.Empty);

    /// <summary>
    /// Identifies the <see cref="IsPressed"/> bindable property.
    /// </summary>
    /// <remarks>
    /// This <see cref="BindableProperty"/> is used to track whether the button is currently in the pressed state.
    /// </remarks>
    private static readonly BindablePropertyKey IsPressedPropertyKey
        = BindableProperty.CreateReadOnly(nameof(IsPressed), typeof(bool), typeof(OButton), false);

    /// <summary>
    /// Identifies the <see cref="IsPressed"/> bindable property.
    /// </summary>
    public static readonly BindableProperty IsPressedProperty = IsPressedPropertyKey.BindableProperty;
}
