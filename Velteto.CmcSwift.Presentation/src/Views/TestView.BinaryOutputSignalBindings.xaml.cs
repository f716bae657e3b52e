using Microsoft.Maui.Controls;
using Velteto.CmcSwift.Applications.DataModels;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;

namespace Velteto.CmcSwift.Presentation.Views;

/// <summary>
/// Provides the view following a simple test set configuration when executing the test, so that the user can edit the
/// test on the view.
/// </summary>
public partial class TestView : IExecutionAware, ITestView
{
    /// <summary>
    /// Binds the controls of a binary output signal item to its <see cref="BinaryOutputConfigModel"/>.
    /// </summary>
    private static void SetBinaryOutputSignalBindings(
        BindableObject signalView,
        BindableProperty signalProperty,
        BindableObject indexView,
        BindableProperty indexProperty,
        BindableObject nameView,
        BindableProperty nameProperty,
        BindableObject nameEditor,
        BindableProperty nameEditorProperty
    )
    {
        // the item itself
        signalView.SetBinding(signalProperty, new Binding("."));

        // the output index of the signal
        indexView.SetBinding(indexProperty, new Binding("Signal.Config.Index"));

        // the name of the signal
        nameView.SetBinding(nameProperty, new Binding("Signal.Name"));
        // The editor binds the same path as the name view, so both show one value. No binding mode
        // is given, so whether an edit writes back to Signal.Name depends on the default mode of
        // nameEditorProperty. Both paths resolve against each control's inherited BindingContext,
        // the signal item.
        nameEditor.SetBinding(nameEditorProperty, new Binding("Signal.Name"));
    }
}
