/*
 * Code-behind for a polarity check page that swaps its values area between a three-phase and a
 * single-phase template, chosen by how many values the check holds. The view model is captured
 * from the binding context, and a PropertyChanged subscription on the values collection re-selects
 * the template whenever its Count changes. Connecting is allowed once a signal is selected, and
 * the carousel is visible only while the page appears.
 */
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.PolarityChecks;
using Velteto.CmcSwift.Presentation.Controls;
using System.Collections.Generic;
using System.ComponentModel;

namespace Velteto.CmcSwift.Presentation.Views
{
    public partial class PolarityCheckView : ExecutionContentPage, IPolarityCheckView, IExecutionAware
    {
        private PolarityCheckViewModel? viewModel;

        public PolarityCheckView()
        {
            this.InitializeComponent();
        }

        public override bool CanConnect => this.viewModel?.SelectedSignal != null;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Only the first binding context is taken; later changes return here, so the handler
            // is subscribed once.
            if (this.viewModel != null)
            {
                return;
            }

            this.viewModel = (PolarityCheckViewModel)this.BindingContext;

            ((INotifyPropertyChanged)this.viewModel.Root.PolarityCheck.Values).PropertyChanged += this.PolarityCheckValuesListPropertyChanged;

            this.UpdateValuesView();
        }

        private void PolarityCheckValuesListPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Count")
            {
                this.UpdateValuesView();
            }
        }

        private void UpdateValuesView()
        {
            // Cleared first, so a count other than 1 or 3, such as 0 or 2, leaves the area empty.
            this.polarityCheckValuesView.Content = null;

            int count = ((IReadOnlyCollection<PolarityCheckValueBase>)this.viewModel!.Root.PolarityCheck.Values).Count;

            if (count == 3)
            {
                this.polarityCheckValuesView.Content = (View)this.Resources["ThreePhaseTemplate"];
            }
            else if (count == 1)
            {
                this.polarityCheckValuesView.Content = (View)this.Resources["SinglePhaseTemplate"];
            }
        }

        protected override void OnAppearing()
        {
            this.carouselView.IsVisible = true;

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            this.carouselView.IsVisible = false;

            base.OnDisappearing();
        }
    }
}
