namespace Velteto.Maui.Controls;

#region Using Directives

using Microsoft.Maui.Hosting;

#if ANDROID
using Velteto.Maui.Controls.Handlers;
#endif

#endregion

/// <summary>
///     Provides extension methods for customizing the application builder in a .NET MAUI application by adding platform-specific
///     configurations and handlers for controls.
/// </summary>
public static class AppBuilderExtensions
{
    #region Methods

    /// <summary>
    /// Configures the Velteto.Maui.Controls handlers for the specified MAUI application builder, enabling the use
    /// of Velteto-specific controls in the application.
    /// </summary>
    /// <param name="builder">The MauiAppBuilder instance to which the Velteto.Maui.Controls handlers will be added.</param>
    /// <returns>The MauiAppBuilder instance with the Velteto.Maui.Controls handlers configured.</returns>
    public static MauiAppBuilder UseVeltetoMauiControls(this MauiAppBuilder builder)
    {
        // Each control is mapped to its handler here; a control that is not registered has no
        // handler of its own when it is rendered.
#if ANDROID
        builder.ConfigureMauiHandlers(x =>
        {
            x.AddHandler<OQuantityInnerEntry, OQuantityInnerEntryHandler>();
            x.AddHandler<OButton, OButtonHandler>();
            x.AddHandler<OCheckBox, OCheckBoxHandler>();
            x.AddHandler<OSwitch, OSwitchHandler>();
            x.AddHandler<OUnlockSlider, OUnlockSliderHandler>();
        });
#endif

        // Returning the builder lets the call be chained with other configuration steps at
        // startup.
        return builder;
    }

    #endregion
}
