/*
 * Contract for a control that raises TextChanging with TextChangingEventArgs.
 */
using System;

namespace Velteto.CmcSwift.Presentation.Controls
{
    public interface IQuantityController
    {
        event EventHandler<TextChangingEventArgs> TextChanging;
    }
}
