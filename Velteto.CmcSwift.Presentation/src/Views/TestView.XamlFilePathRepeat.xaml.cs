using Microsoft.Maui.Controls;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Controls;

namespace Velteto.CmcSwift.Presentation.Views;

/// <summary>
/// Interaction logic for TestView.xaml
/// </summary>
[XamlFilePath("Views\\TestView.xaml")]
public partial class TestView : ExecutionContentPage, ITestView
{
}
