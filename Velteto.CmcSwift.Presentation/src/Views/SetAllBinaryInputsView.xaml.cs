/*
 * Each time the view appears, it casts its binding context to the input-setting view model and has
 * it load default values; the WAF view interface reads and writes the same context.
 */
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using System.Waf.Applications;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class SetAllBinaryInputsView : ISetAllBinaryInputsView
{
    public SetAllBinaryInputsView()
    {
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Direct cast: a context of another type throws InvalidCastException here, and a null
        // context fails on the next call.
        var vm = (SetAllBinaryInputsViewModel)BindingContext;

        vm.InitializeDefaultValue();
    }

    object System.Waf.Applications.IView.BindingContext { get => BindingContext; set => BindingContext = value; }
}
