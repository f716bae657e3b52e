/*
 * Page code-behind that only loads its compiled XAML markup, deriving from ExecutionContentPage
 * and exposing itself through ITestView.
 */
using System.Waf.Applications;

using CommunityToolkit.Maui.Layouts;

using Microsoft.Maui.Controls;

using Velteto.CmcSwift.Applications;
using Velteto.CmcSwift.Applications.DataModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Controls;

namespace Velteto.CmcSwift.Presentation.Views;

/// <summary>
/// Interaction logic for TestView.xaml
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TestView  : ExecutionContentPage, ITestView
{
    public TestView()
    {
        // Builds the element tree from the paired XAML; named elements stay null until this call
        // runs.
        this.InitializeComponent();
    }
}
