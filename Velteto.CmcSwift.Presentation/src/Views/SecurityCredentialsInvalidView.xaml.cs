/*
 * Page shown when security credentials are invalid: it keeps the first view model it receives
 * through its binding context, masks the password entry each time it appears, and tells that view
 * model when it disappears.
 */
using CommunityToolkit.Maui.Views;

using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Controls;

using System.Waf.Applications;
using IView = System.Waf.Applications.IView;

namespace Velteto.CmcSwift.Presentation.Views
{
    public partial class SecurityCredentialsInvalidView : ExecutionContentPage, ISecurityCredentialsInvalidView
    {
        private SecurityCredentialsInvalidViewModel viewModel;
        
        public SecurityCredentialsInvalidView()
        {
            InitializeComponent();
        }

        object IView.BindingContext { get => base.BindingContext; set => base.BindingContext = value; }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Only the first non-null context is kept, so later context changes don't replace the
            // view model.
            if (viewModel is null)
            {
                viewModel = (SecurityCredentialsInvalidViewModel)BindingContext;
            }
        }

        #region Lifecycle

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Masks the password again on every appearance.
            passwordEntry.ShowPassword = false;
        }

        protected override void OnDisappearing()
        {
            // Throws if no view model was ever bound.
            viewModel.ViewDisappearing();
            base.OnDisappearing();
        }

        #endregion
    }
}
