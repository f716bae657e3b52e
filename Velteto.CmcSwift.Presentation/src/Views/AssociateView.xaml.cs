/*
 * Keeps the first non-null AssociateViewModel bound to the page and tells it when the page appears
 * or disappears; the IView binding context maps onto the page's own.
 */
using Velteto.CmcSwift.Applications.ViewModels;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class AssociateView : Velteto.CmcSwift.Applications.Views.IAssociateView,
    Velteto.CmcSwift.Applications.Services.IExecutionAware
{
    private AssociateViewModel? viewModel;

    public AssociateView()
    {
        InitializeComponent();
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        // Once a view model is held it stays fixed, and later binding-context changes are ignored.
        if (this.viewModel is not null)
        {
            return;
        }

        this.viewModel = (AssociateViewModel)this.BindingContext;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // A view model must be bound before the page first appears.
        this.viewModel!.ViewAppearing();
    }

    protected override void OnDisappearing()
    {
        this.viewModel!.ViewDisappearing();
        base.OnDisappearing();
    }

    object System.Waf.Applications.IView.BindingContext
    {
        get => this.BindingContext;
        set => this.BindingContext = value;
    }
}
