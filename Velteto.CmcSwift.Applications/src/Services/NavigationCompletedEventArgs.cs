using System;

using JetBrains.Annotations;

namespace Velteto.CmcSwift.Applications.Services;

/// <summary>
/// Provides data for the <see cref="IViewService.Navigated"/> event.
/// </summary>
[PublicAPI]
public sealed class NavigationCompletedEventArgs : EventArgs
{
    /// <summary>
    /// Initializes a new instance of the <see cref="NavigationCompletedEventArgs"/> class.
    /// </summary>
    /// <param name="view">
    /// The view that is navigated to and functions as the new application root.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="view"/> cannot be <see langword="null"/>.
    /// </exception>
    public NavigationCompletedEventArgs(object view)
    {
        // Rejecting null here lets every Navigated handler read View without a null check; records
        // in these files do no such checks, so their members can be null.
        View = view ?? throw new ArgumentNullException(nameof(view));
    }

    /// <summary>
    /// Gets the view that is navigated to and functions as the new application root.
    /// </summary>
    /// <value>
    /// A <see cref="object"/> that identifies the navigated view as a new application root.
    /// </value>
    public object View { get;}
}
