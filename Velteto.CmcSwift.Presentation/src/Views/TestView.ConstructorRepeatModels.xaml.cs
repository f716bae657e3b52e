/*
 * Builds the test page, loading its XAML-declared layout so named elements exist once construction
 * finishes.
 */
using Velteto.CmcSwift.Applications.Models;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class TestView : ExecutionContentPage, ITestView
{
   public TestView()
   {
      InitializeComponent();
   }
}
