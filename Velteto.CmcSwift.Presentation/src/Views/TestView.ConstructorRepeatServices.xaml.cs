/*
 * Constructs the test page, an ITestView built on ExecutionContentPage, by loading its XAML
 * markup.
 */
using Velteto.CmcSwift.Applications.DataModels;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Controls;
using Velteto.CmcSwift.Presentation.Services;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class TestView : ExecutionContentPage, ITestView
{
    public TestView()
    {
        // Named XAML controls stay unset until this runs.
        InitializeComponent();
    }
}
