/*
 * Gives the TestView page a parameterless constructor that builds its XAML-declared content.
 */
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Controls;
using System.Waf.Applications;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class TestView : ExecutionContentPage, ITestView, IView, IExecutionAware
{
    /// <summary>
    /// 預設建構式。
    /// </summary>
    public TestView()
    {
        // Creates the elements declared in the page's XAML; fields for named elements stay null
        // until this call runs.
        InitializeComponent();
    }
}
