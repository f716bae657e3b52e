using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Controls;
using System.Waf.Applications;

namespace Velteto.CmcSwift.Presentation.Views;

/// <summary>
/// Represents the view for TestsSuite tests.
/// </summary>
public partial class TestView : ExecutionContentPage, ITestView, System.Waf.Applications.IView, IExecutionAware
{
}
