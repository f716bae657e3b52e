/*
 * A MAUI page that keeps its first binding context as the view model, forwards appearing and
 * disappearing events to it, sizes the test-set image from the page height, and routes its action
 * sheet and binding context through the view interfaces.
 */
using iow = System.Windows.Input;
using Microsoft.Maui.Controls;
using Velteto.CmcSwift.Applications;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Controls;
using Velteto.CmcSwift.Presentation.Properties;
using Velteto.Maui.Controls;
using Velteto.Maui.Controls.Converters;
using System;
using System.Threading.Tasks;
using System.Waf.Applications;

using MCT = Microsoft.Maui.Controls;

namespace Velteto.CmcSwift.Presentation.Views
{
   public partial class AuxDCView : OContentPage, IAuxDCView, Velteto.CmcSwift.Applications.Services.IExecutionAware
   {
      AuxDCViewModel viewModel = null!;

      public AuxDCView()
      {
         InitializeComponent();
      }

      protected override void OnBindingContextChanged()
      {
         base.OnBindingContextChanged();

         // Only the first binding context is cast and cached; later changes leave viewModel as it
         // is.
         if (viewModel != null)
            return;

         viewModel = (AuxDCViewModel)base.BindingContext;
      }

      protected override void OnSizeAllocated(double width, double height)
      {
         base.OnSizeAllocated(width, height);
         const double topLow = 210;
         var topCalc = Height / 6.0;
         // The image gets a sixth of the page height, capped at 210: a 900-high page gives 150, a
         // 1500-high page gives 210 rather than 250.
         var top = Math.Min(topCalc, topLow);
         testSetImageControl.HeightRequest = top;
      }


      protected override void OnAppearing()
      {
         base.OnAppearing();
         // Needs the binding context to be set first, since viewModel is assigned only in
         // OnBindingContextChanged.
         viewModel.ViewAppearing();
      }

      protected override void OnDisappearing()
      {
         viewModel.ViewDisappearing();

         base.OnDisappearing();
      }

      Task<string> IAuxDCView.DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)

      {
         return base.DisplayActionSheet(title, cancel, destruction, buttons);
      }

      #region IView interface implementation

      /// <summary>
      /// Lets IView callers read and set the page's own BindingContext, which also fires
      /// OnBindingContextChanged.
      /// </summary>
      object System.Waf.Applications.IView.BindingContext { get => base.BindingContext; set => base.BindingContext = value; }

      #endregion
   }
}
