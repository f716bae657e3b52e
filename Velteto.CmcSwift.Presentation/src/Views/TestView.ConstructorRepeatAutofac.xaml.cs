/*
 * Gives the test page a parameterless constructor that builds its XAML-declared layout through
 * InitializeComponent.
 */
using Autofac;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Controls;

namespace Velteto.CmcSwift.Presentation.Views;


public partial class TestView : ExecutionContentPage, ITestView
{
    public TestView()
    {
        InitializeComponent();
    }
}
