namespace Velteto.Maui.Controls;

/// <summary>
/// Represents the visibility status of the numeric keyboard.
/// </summary>
/// <param name="IsVisible">A boolean value indicating whether the numeric keyboard is visible. True if visible, otherwise false.</param>
/// <param name="Height">The height of the numeric keyboard in device-independent units if visible.</param>
public record struct NumericKeyboardVisibility(bool IsVisible, double Height);

/// <summary>
/// Provides functionality to detect and monitor the visibility and state of the numeric keyboard
/// within a .NET MAUI application.
/// </summary>
public static class NumericKeyboardSystem
{
    /// <summary>
    /// Raises an event when the numeric keyboard visibility status changes.
    /// </summary>
    public static event EventHandler? VisibilityChanged;

    /// <summary>
    /// The backing field for the Visibility property that stores the current visibility
    /// status of the numeric keyboard, including whether it is visible and its height.
    /// </summary>
    private static NumericKeyboardVisibility visibility;

    /// <summary>
    /// Represents the current visibility and state of the numeric keyboard.
    /// </summary>
    /// <value>
    /// A <see cref="NumericKeyboardVisibility"/> object that contains information about whether
    /// the numeric keyboard is visible and its height when visible. Indicates the numeric keyboard's
    /// status at any given time in the application.
    /// </value>
    public static NumericKeyboardVisibility Visibility
    {
        get => visibility;
        internal set
        {
            // Equality covers both fields, so an unchanged visibility with a new height still
            // raises the event.
            if (Equals(visibility, value))
            {
                // Skipping equal values keeps subscribers from being notified repeatedly for the
                // same state.
                return;
            }

            visibility = value;
            // The sender is null because the event is static; handlers read Visibility for the new
            // state.
            VisibilityChanged?.Invoke(null, EventArgs.Empty);
        }
    }
}
