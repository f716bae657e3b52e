namespace Velteto.Maui.Controls;

/// <summary>
///     Represents a custom control within the Velteto Maui Controls framework that enables checkbox-like behavior.
/// </summary>
/// <remarks>
///     The OCheckBox control extends the <see cref="OContentView"/> and provides functionality for toggling its
///     checked state, along with visual and behavioral changes.
///     This control raises events upon state changes and enables users to implement rich interaction schemes for checkbox
///     functionality in a flexible manner.
///     It supports bindable properties for flexible interactions and updates the visual state based on its checked and enabled
///     states.
/// </remarks>
public class OCheckBox : OContentView
{
    /// <summary>
    ///     Identifies the <see cref="IsChecked"/> bindable property.
    /// </summary>
    public static readonly BindableProperty IsCheckedProperty =
        BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(OCheckBox), false, BindingMode.TwoWay, propertyChanged: (b, oldValue, newValue) => ((OCheckBox)b).OnIsCheckedChanged());

    /// <summary>
    ///     Identifies the <see cref="Color" /> bindable property.
    /// </summary>
    public static readonly BindableProperty ColorProperty =
        BindableProperty.Create(nameof(Color), typeof(Color), typeof(OCheckBox), Colors.Black, BindingMode.OneWay);

    /// <summary>
    ///     Initializes a new instance of the <see cref="OCheckBox"/> class,
    ///     providing support to handle interactions such as toggling the checked state
    ///     and responding to changes in the control's state or appearance.
    /// </summary>
    public OCheckBox()
    {
        // Tapping anywhere on the content toggles the box, since the recognizer is attached to the
        // view itself.
        TapGestureRecognizer tapGestureRecognizer = new();
        tapGestureRecognizer.Tapped += this.OnTapped;
        this.GestureRecognizers.Add(tapGestureRecognizer);
    }

    /// <summary>
    ///     Gets or sets the color associated with the element.
    /// </summary>
    /// <value>
    ///     The color value used to define the tint or appearance of the element.
    /// </value>
    public Color Color
    {
        get => (Color)this.GetValue(ColorProperty);
        set => this.SetValue(ColorProperty, value);
    }

    /// <summary>
    ///     Gets or sets a value indicating whether the OCheckBox control is in a checked state.
    /// </summary>
    /// <value>
    ///     A boolean value that represents the checked state of the OCheckBox.
    ///     <c>true</c> indicates that the checkbox is checked; <c>false</c> indicates that it is unchecked.
    /// </value>
    public bool IsChecked
    {
        get => (bool)this.GetValue(IsCheckedProperty);
        set => this.SetValue(IsCheckedProperty, value);
    }

    /// <inheritdoc />
    protected override void ChangeVisualState()
    {
        // The checked state is named after the property, so visual state groups must define a
        // state called "IsChecked".
        if (this.IsEnabled && this.IsChecked)
        {
            VisualStateManager.GoToState(this, nameof(this.IsChecked));
        }
        else
        {
            base.ChangeVisualState();
        }
    }

    /// <summary>
    ///     Handles the tapped event of a gesture recognizer and toggles the <see cref="IsChecked" /> property.
    /// </summary>
    /// <param name="sender">The object that raised the event.</param>
    /// <param name="e">The event data containing information about the tap gesture.</param>
    private void OnTapped(object sender, TappedEventArgs e)
    {
        // Taps are ignored while disabled, but IsChecked can still be set by code or a binding.
        if (this.IsEnabled)
        {
            // Two-way binding means this toggle also writes back to the bound source.
            this.IsChecked = !this.IsChecked;
        }
    }

    /// <summary>
    ///     Handles the event when the value of the <c>IsChecked</c> property changes.
    ///     Updates the visual state of the control based on the new checked state.
    /// </summary>
    private void OnIsCheckedChanged() => this.ChangeVisualState();
}
