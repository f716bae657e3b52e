using Microsoft.Maui.Graphics;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Controls;

namespace Velteto.CmcSwift.Presentation.Views
{
    /// <summary>
    /// The event view.
    /// </summary>
    public partial class EventsView : ExecutionContentPage, IEventsView, Velteto.CmcSwift.Applications.Services.IExecutionAware
    {
        /// <summary>
        /// Set once from the first non-null binding context and kept for the life of the page.
        /// </summary>
        private EventsViewModel viewModel;

        /// <summary>
        /// Initializes the events view.
        /// </summary>
        public EventsView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Called whenever the binding context changes.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Later binding context changes are ignored, so the first view model stays in use.
            if (this.viewModel != null)
            {
                return;
            }

            this.viewModel = (EventsViewModel)this.BindingContext;
        }

        /// <summary>
        /// Called whenever the view appears.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            this.connectButton.Focus();
            // Runs after focusing the connect button so the content view starts after base
            // appearance handling.
            this.eventsContentView.ViewAppearing();
        }

        /// <summary>
        /// Called whenever the view disappears.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Resetting here assumes a binding context was set before the page disappears;
            // otherwise this throws.
            this.viewModel.ResetSeenEventsCount();

            this.eventsContentView.ViewDisappearing();
        }
    }
}
